using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    /// <summary>
    /// Deals with points of type PointF.  Also has some functions for managing 
    /// a bounding box for the list of points and manipulating point data.
    /// </summary>
    public class PointListF : IEnumerable<PointF>
    {
        //Array of points points and some helper members.
        private PointF[] points;
        /// <summary>
        /// Number of points in use; entries from count to maxPoints are spare capacity and may hold
        /// stale points.
        /// </summary>
        private int count;
        private int maxPoints;

        //Bounding box of collection of points
        private float _left;
        private float _right;
        private float _top;
        private float _bottom;

        /// <summary>
        /// Creates a new PointListF that is uninitialised.
        /// </summary>
        public PointListF()
        {
            points = null;
            count = 0;
            maxPoints = 0;
        }


        /// <summary>
        /// Initialises an uninitialised PointListF.  If the instance was already initialised
        /// the member variables are reinitalised to the new value and the point collection is
        /// cleared.
        /// </summary>
        /// <param name="maxpnts">maximum amount of points</param>
        public void Create(int maxpnts)
        {
            maxPoints = maxpnts;
            count = 0;
            points = new PointF[maxPoints];
        }


        /// <summary>
        /// Creates or Clears a PointListF Instance and sets a maximum capacity.
        /// </summary>
        /// <param name="maxpnts">maximum number of points the list can contain</param>
        public PointListF(int maxpnts)
        {
            maxPoints = maxpnts;
            count = 0;
            points = new PointF[maxPoints];
        }

        /// <summary>
        /// Creates a PointListF object based on array of type PointF (System.drawing.PointF)
        /// </summary>
        /// <param name="pnts">points to create instance from</param>
        public PointListF(PointF[] pnts)
        {
            // Reserves 10 spare slots so the first few Adds do not reallocate.
            maxPoints = pnts.GetLength(0) + 10;
            points = new PointF[maxPoints];
            pnts.CopyTo(points, 0);
            count = pnts.GetLength(0);
            updateBoundingBox();
        }

        /// <summary>
        /// Creates a PointListF object from a PointList instance
        /// </summary>
        /// <param name="l">the PointList object</param>
        public PointListF(PointList l)
        {
            // No spare capacity, so the first Add reallocates.
            maxPoints = l.Count;
            points = new PointF[maxPoints];
            for(int i = 0; i < l.Count; i++) {
                points[i] = l[i];
            }
            count = l.Count;
            updateBoundingBox();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="l">the Original PointListF to copy from</param>
        public PointListF(PointListF l)
        {
            maxPoints = l.Count;
            points = new PointF[maxPoints];
            for(int i = 0; i < l.Count; i++) {
                points[i] = l[i];
            }
            count = l.Count;
            updateBoundingBox();
        }

        //For knowing where points are
        public float Left
        {
            get { return _left; }
        }
        public float Right
        {
            get { return _right; }
        }
        public float Top
        {
            get { return _top; }
        }
        public float Bottom
        {
            get { return _bottom; }
        }


        /// <summary>
        /// Retrieves a point from the index, i
        /// </summary>
        public PointF this[int i]
        {
            get
            {
                return points[i];
            }
            set
            {
                points[i] = value;
                // Recomputes the whole box, so each set costs O(Count).
                updateBoundingBox();
            }
        }



        /// <summary>
        /// Adds a point to the PointListF
        /// </summary>
        /// <param name="p">point to add</param>
        /// <returns>index of the added point</returns>
        public int Add(PointF p)
        {
            // Grows by a fixed 10 slots, so adding many points copies the array repeatedly. With
            // maxPoints 0, an uninitialised list has points null, so there is nothing to copy.
            if(count >= maxPoints) {
                PointF[] oldPoints = points;
                points = new PointF[maxPoints + 10];
                if(oldPoints != null) {
                    Array.Copy(oldPoints, points, maxPoints);
                }
                maxPoints += 10;
            }
            points[count] = p;
            count++;
            updateBoundingBox();

            // Returns the new count, which is the added point's index plus one.
            return count;
        }


        /// <summary>
        /// Removes a point at a given index position
        /// </summary>
        /// <param name="pos">index of point to be deleted</param>
        public void RemoveAt(int pos)
        {
            // Out-of-range positions are ignored rather than throwing.
            if(pos >= count || pos < 0) { return; }

            for(int i = pos; i < count - 1; i++) {
                points[i] = points[i + 1];
            }

            count--;
            updateBoundingBox();
        }


        /// <summary>
        /// Returns an array of the points in the PointListF
        /// </summary>
        /// <returns>point array of points in list</returns>
        public PointF[] ToArray()
        {
            PointF[] results = new PointF[count];

            for(int i = 0; i < count; i++) {
                results[i] = points[i];
            }

            return results;
        }


        /// <summary>
        /// Clears the collection of points (does not re intialise the object).
        /// This method does not remove the points from the system maintained array.
        /// </summary>
        public void Clear()
        {
            // The bounding box is not reset, so Left, Right, Top and Bottom keep their old values
            // until the next change.
            count = 0;
        }



        #region Properties
        /// <summary>
        /// gets the number of points in the PointListF
        /// </summary>
        public int Count
        {
            get { return count; }
        }


        /// <summary>
        /// gets the maximum capacity of the PointListF
        /// </summary>
        public int Capacity
        {
            get { return maxPoints; }
        }
        #endregion



        #region Internal functions
        /// <summary>
        /// Updates the current bounding box of the PointListF.  Called every time
        /// a property is changed.
        /// </summary>
        private void updateBoundingBox()
        {
            // Empty lists report a zero-sized box at the origin.
            if(count == 0) {
                _bottom = 0;
                _top = 0;
                _left = 0;
                _right = 0;
                return;
            }

            // Top is the minimum Y and Bottom the maximum, following the downward Y of screen
            // coordinates.
            _bottom = points[0].Y;
            _top = points[0].Y;
            _left = points[0].X;
            _right = points[0].X;


            for(int i = 1; i < count; i++) {
                _bottom = Math.Max(_bottom, points[i].Y);
                _top = Math.Min(_top, points[i].Y);
                _left = Math.Min(_left, points[i].X);
                _right = Math.Max(_right, points[i].X);
            }
        }
        #endregion


        #region IEnumerable<PointF> Members

        public IEnumerator<PointF> GetEnumerator()
        {
            // The count is read once, so points added during enumeration are not yielded.
            int len = count;

            for(int i = 0; i < len; i++) {
                yield return points[i];
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
