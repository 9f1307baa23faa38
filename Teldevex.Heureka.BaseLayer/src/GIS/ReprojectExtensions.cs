/*
 * Extension methods reproject NetTopologySuite coordinates, rings and polygons, and DotSpatial
 * extents, from one DotSpatial projection to another. Each method packs X/Y pairs into a flat
 * double array and hands it to Reproject.ReprojectPoints, which converts it in place. Polygons are
 * handled ring by ring, and each ring is densified first. An extent is sampled as a grid, and the
 * box around the valid converted points becomes the new extent.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;
using IPolygon = NetTopologySuite.Geometries.Polygon;
using ILinearRing = NetTopologySuite.Geometries.LinearRing;

#endregion

namespace Teldevex.Heureka.BaseLayer.GIS;

public static class ReprojectExtensions
{
    public static Coordinate Reproject(this Coordinate c, ProjectionInfo source, ProjectionInfo target)
    {
        double[] xy = { c.X, c.Y };
        // A NaN Z is passed as 0 so the library gets a finite height; the returned coordinate
        // carries only X and Y.
        double[] z    = { double.IsNaN(c.Z) ? 0.0 : c.Z };

        DotSpatial.Projections.Reproject.ReprojectPoints(xy, z, source, target, 0, 1);

        return new Coordinate(xy[0], xy[1]);
    }

    public static IList<Coordinate> Reproject(this IList<Coordinate> seq, ProjectionInfo source, ProjectionInfo target)
    {
        // With no transform on the target, the same list instance is returned, not a copy.
        if (target.Transform == null)
        {
            return seq;
        }

        // X and Y are interleaved, so coordinate j sits at indices 2j and 2j+1; Z goes in its own
        // array with one value per coordinate.
        var xyOrdinates = new double[seq.Count * 2];
        var zOrdinates  = new double[seq.Count];

        var i = 0;

        for (var j = 0; j < seq.Count; j++)
        {
            var c = seq[j];

            xyOrdinates[i++] = c.X;
            xyOrdinates[i++] = c.Y;
            zOrdinates[j]    = double.IsNaN(c.Z) ? 0.0 : c.Z;
        }

        DotSpatial.Projections.Reproject.ReprojectPoints(xyOrdinates, zOrdinates, source, target, 0, seq.Count);

        var r = new List<Coordinate>(seq.Count);

        i = 0;

        for (var j = 0; j < seq.Count; j++)
        {
            // The two post-increments run left to right, so X is read before Y.
            r.Add(new Coordinate(xyOrdinates[i++], xyOrdinates[i++]));
        }

        return r;
    }

    public static ILinearRing Reproject(this ILinearRing ring, ProjectionInfo source, ProjectionInfo target)
    {
        // Each edge is cut into 36 pieces before reprojecting, so edges that curve in the target
        // projection are followed more closely than by a single chord.
        var seq = ring.Coordinates.Densify(36).Reproject(source, target);

        return ring.Factory.CreateLinearRing(seq.ToArray());
    }

    private static IList<Coordinate> Densify(this IList<Coordinate> self, int intervals)
    {
        // Fewer than two points have no edge to split and are returned as given.
        if (self.Count < 2)
        {
            return self;
        }

        var r = new List<Coordinate>(intervals * (self.Count - 1) + 1);

        var start = self[0];

        for (var i = 1; i < self.Count; i++)
        {
            r.Add(start);

            var finish = self[i];

            var dx = (finish.X - start.X) / intervals;
            var dy = (finish.Y - start.Y) / intervals;

            // Each segment is emitted as its start, 35 evenly spaced points and its end; for (0,0)
            // to (36,0) that is x = 0, 1, ..., 36. Only X and Y are interpolated.
            for (var j = 0; j < intervals - 1; j++)
            {
                start = new Coordinate(start.X + dx, start.Y + dy);

                r.Add(start);
            }

            r.Add(finish);

            start = finish;
        }

        return r;
    }

    public static IPolygon Reproject(this IPolygon polygon, ProjectionInfo source, ProjectionInfo target)
    {
        var shell = polygon.Shell.Reproject(source, target);

        ILinearRing[] holes = null;

        // holes stays null for a polygon without interior rings and is passed to the factory as
        // is.
        if (polygon.NumInteriorRings > 0)
        {
            holes = new ILinearRing[polygon.NumInteriorRings];

            var i = 0;

            foreach (var h in polygon.Holes)
            {
                holes[i++] = h.Reproject(source, target);
            }
        }

        return polygon.Factory.CreatePolygon(shell, holes);
    }

    public static Extent Reproject(this Extent extent, ProjectionInfo source, ProjectionInfo target, int depth = 0)
    {
        if (target.Transform == null) return extent;

        var xyOrdinates = ToSequence(extent);

        DotSpatial.Projections.Reproject.ReprojectPoints(xyOrdinates, null, source, target, 0, xyOrdinates.Length / 2);

        return ToExtent(xyOrdinates);
    }

    private static double[] ToSequence(Extent extent)
    {
        const int rows    = 36;
        // A grid rather than only the corners catches edges that bow outward after reprojection;
        // 36 rows by 72 columns give 2592 points, or 5184 doubles.
        const int columns = 2 * rows;

        var xyOrdinates = new double[2 * rows * columns];

        // Dividing by the count minus one puts the last column on MaxX and the last row on MaxY; a
        // 71-unit-wide extent gives dx = 1.
        var dx = extent.Width  / (columns - 1);
        var dy = extent.Height / (rows    - 1);

        var y = extent.MinY;

        var k = 0;

        for (var i = 0; i < rows; i++)
        {
            var x = extent.MinX;

            for (var j = 0; j < columns; j++)
            {
                xyOrdinates[k++] = x;
                xyOrdinates[k++] = y;

                x += dx;
            }

            y += dy;
        }

        return xyOrdinates;
    }

    private static Extent ToExtent(double[] xyOrdinates)
    {
        var minx = double.MaxValue;
        var maxx = double.MinValue;
        var miny = double.MaxValue;
        var maxy = double.MinValue;

        for (var i = 0; i < xyOrdinates.Length; i++)
        {
            // Even indices are X and odd ones Y; values that are NaN, or at or beyond
            // double.MinValue or double.MaxValue (which covers infinities), are skipped.
            if (!double.IsNaN(xyOrdinates[i]) && double.MinValue < xyOrdinates[i] && xyOrdinates[i] < double.MaxValue)
            {
                if (minx > xyOrdinates[i])
                {
                    minx = xyOrdinates[i];
                }

                if (maxx < xyOrdinates[i])
                {
                    maxx = xyOrdinates[i];
                }
            }

            i++;

            if (!double.IsNaN(xyOrdinates[i]) && double.MinValue < xyOrdinates[i] && xyOrdinates[i] < double.MaxValue)
            {
                if (xyOrdinates[i] < miny)
                {
                    miny = xyOrdinates[i];
                }

                if (xyOrdinates[i] > maxy)
                {
                    maxy = xyOrdinates[i];
                }
            }
        }

        // If no valid value was seen, each min stays double.MaxValue and each max stays
        // double.MinValue.
        return new Extent(minx, miny, maxx, maxy);
    }
}
