/*
 * A growable list of PointD backed by an array whose length is the capacity and a separate count
 * of used slots. The array grows 10 slots at a time. A bounding box is kept in which Top is the
 * smallest Y and Bottom the largest, so Y is treated as growing downward. Add widens the box by
 * the new point only, while the indexer setter and RemoveAt rescan all used points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.Geometry2d;

public class PointListD : IEnumerable<PointD>
{
    private PointD[] points;
    private int count;
    private int maxPoints;

    public PointListD()
    {
        points = new PointD[0];
        count = 0;
        maxPoints = 0;
    }

    /// <summary>
    /// Replaces the backing array with an empty one of the given size, dropping any stored points;
    /// the box values are left as they were.
    /// </summary>
    public void Create(int maxpnts)
    {
        maxPoints = maxpnts;
        count = 0;
        points = new PointD[maxPoints];
    }

    public PointListD(int maxpnts)
    {
        maxPoints = maxpnts;
        count = 0;
        points = new PointD[maxPoints];
    }

    public PointListD(PointD[] pnts)
    {
        // Ten spare slots are added so the first few Adds do not have to reallocate.
        maxPoints = pnts.GetLength(0) + 10;
        points = new PointD[maxPoints];
        pnts.CopyTo(points, 0);
        count = pnts.GetLength(0);
        updateBoundingBox();
    }

    public PointListD(PointList l)
    {
        maxPoints = l.Count;

        points = new PointD[maxPoints];

        for (var i = 0; i < l.Count; i++)
        {
            points[i] = new PointD(l[i].X, l[i].Y);
        }

        count = l.Count;

        updateBoundingBox();
    }

    public PointListD(PointListD l)
    {
        // Capacity equals the copied count, so the first Add after copying grows the array.
        maxPoints = l.Count;

        points = new PointD[maxPoints];

        for (var i = 0; i < l.Count; i++)
        {
            points[i] = l[i];
        }

        count = l.Count;

        updateBoundingBox();
    }

    /// <summary>
    /// Builds a new list each time it is read, narrowing each coordinate to float.
    /// </summary>
    public PointListF ToPointListF
    {
        get
        {
            var r = new PointListF(0);

            foreach (var p in this)
            {
                r.Add(new PointF((float)p.X, (float)p.Y));
            }

            return r;
        }
    }

    private double _left;

    public double Left => _left;

    private double _right;

    public double Right => _right;

    private double _top;

    public double Top => _top;

    private double _bottom;

    public double Bottom => _bottom;

    public PointD this[int i]
    {
        get => points[i];

        set
        {
            points[i] = value;

            // A full rescan is needed, because the old value at this slot may have defined an edge
            // of the box.
            updateBoundingBox();
        }
    }

    public int Add(Point p)
    {
        if (count >= maxPoints) // grow first if too small
        {
            var oldPoints = points;
            // Growth is fixed at 10 slots, so a list built up from empty reallocates on Add number
            // 1, 11, 21 and so on.
            points = new PointD[maxPoints + 10];
            Array.Copy(oldPoints, points, maxPoints);
            maxPoints += 10;
        }

        points[count] = new PointD(p.X, p.Y);

        count++;

        updateBoundingBox(count - 1);

        // The return value is the new count, not the index of the added point.
        return count;
    }

    public int Add(PointD p)
    {
        if (count >= maxPoints) // grow first if too small
        {
            var oldPoints = points;
            points = new PointD[maxPoints + 10];
            Array.Copy(oldPoints, points, maxPoints);
            maxPoints += 10;
        }

        points[count] = p;

        count++;

        updateBoundingBox(count - 1);

        return count;
    }

    //! Remove point at position pos
    public void RemoveAt(int pos)
    {
        // Out-of-range positions are ignored without an error.
        if (pos >= count || pos < 0) return; //outside of valid array

        for (var i = pos; i < count - 1; i++)
        {
            points[i] = points[i + 1];
        }

        count--;

        // Removing a point may shrink the box, so the whole box is recomputed.
        updateBoundingBox();
    }

    public PointD[] ToArray()
    {
        var r = new PointD[count];

        for (var i = 0; i < count; i++)
        {
            r[i] = points[i];
        }

        return r;
    }

    public void Clear()
    {
        // Only the count is reset; old points stay in the array and the box keeps its last values
        // until the next Add reseeds it.
        count = 0;
    }

    public int Count => count;

    public int Capacity => maxPoints;

    private void updateBoundingBox(int newIndex = -1)
    {
        if (count == 0)
        {
            _bottom = 0;
            _top    = 0;
            _left   = 0;
            _right  = 0;

            return;
        }

        // A negative index asks for a full rescan of the used points, starting from the first one.
        if (newIndex < 0 || newIndex > points.Length - 1)
        {
            _bottom = points[0].Y;
            _top    = points[0].Y;
            _left   = points[0].X;
            _right  = points[0].X;

            for (var i = 1; i < count; i++)
            {
                _bottom = Math.Max(_bottom, points[i].Y);
                _top    = Math.Min(_top, points[i].Y);
                _left   = Math.Min(_left, points[i].X);
                _right  = Math.Max(_right, points[i].X);
            }

            return;
        }

        // With only one point the stored box still holds earlier values, so it is first seeded
        // from that point; the Max and Min lines below then leave it unchanged.
        if (count == 1)
        {
            _bottom = points[newIndex].Y;
            _top    = points[newIndex].Y;
            _left   = points[newIndex].X;
            _right  = points[newIndex].X;
        }

        _bottom = Math.Max(_bottom, points[newIndex].Y);
        _top    = Math.Min(_top, points[newIndex].Y);
        _left   = Math.Min(_left, points[newIndex].X);
        _right  = Math.Max(_right, points[newIndex].X);
    }

    public IEnumerator<PointD> GetEnumerator()
    {
        // Only the used slots are yielded, never the spare capacity.
        if (points == null) yield break;

        for (var i = 0;
             i < count;
             ++i)
        {
            yield return points[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
