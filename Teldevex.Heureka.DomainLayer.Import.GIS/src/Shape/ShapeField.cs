/*
 * Holds one shape record: its bounding box, raw bytes, content length, record number and polygon
 * rings. UpdateBoundingBox derives the box from the rings' dots, and Region.GetRegion tests that
 * box before any ring, so the box must be refreshed after the rings change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teldevex.Heureka.DomainLayer.GIS;
using Teldevex.Heureka.DomainLayer.GIS.Data;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class ShapeField
    {
        private BoundingBox _bbox;
        private Byte[] _shapeObject;
        private UInt32 _contentLength;
        private UInt32 _recordNumber;
        private List<ShapePolygon> _polygon;

        /// <summary>
        /// Nothing here tracks Polygon, so a box that was set or computed earlier stays stale until
        /// UpdateBoundingBox runs again.
        /// </summary>
        public BoundingBox BBox
        {
            get { return _bbox; }
            set { _bbox = value; }
        }

        public Byte[] ShapeObject
        {
            get { return _shapeObject; }
            set { _shapeObject = value; }
        }

        public UInt32 ContentLength
        {
            get { return _contentLength; }
            set { _contentLength = value; }
        }

        public UInt32 RecordNumber
        {
            get { return _recordNumber; }
            set { _recordNumber = value; }
        }

        /// <summary>
        /// Never returns null. A missing list is created on first read.
        /// </summary>
        public List<ShapePolygon> Polygon
        {
            get
            {
                if (_polygon == null)
                {
                    _polygon = new List<ShapePolygon>();
                }

                return _polygon;
            }
            // Stores the caller's list as is and leaves BBox untouched.
            set { _polygon = value; }
        }


        /// <summary>
        /// Scans only the dots of the rings in Polygon, not the PolygonHole lists. With dots (2,5)
        /// and (7,1) the box is X 2..7 and Y 1..5. With no dots at all, every bound is 0.
        /// </summary>
        public void UpdateBoundingBox()
        {

            double xmin = 0;
            double ymin = 0;
            double xmax = 0;
            double ymax = 0;
            // The first dot seeds all four bounds, so the starting zeros never leak in. With dots
            // only at X 3..9, xmin becomes 3, not 0.
            Boolean first = true;

            // Reading Polygon creates an empty list when none is set, so this loop never meets
            // null.
            foreach (ShapePolygon pol in this.Polygon)
            {

                foreach (ShapeDot dot in pol.Dots)
                {
                    if (first)
                    {
                        xmin = dot.X;
                        xmax = dot.X;

                        ymin = dot.Y;
                        ymax = dot.Y;
                        first = false;
                    }
                    else
                    {
                        xmin = Math.Min(xmin, dot.X);
                        xmax = Math.Max(xmax, dot.X);
                        ymin = Math.Min(ymin, dot.Y);
                        ymax = Math.Max(ymax, dot.Y);
                    }

                }

            }

            // A new box object replaces the old one, so a reference to the previous box keeps its
            // old bounds.
            this.BBox = new BoundingBox()
            {
                Xmax = xmax,
                Xmin = xmin,
                Ymax = ymax,
                Ymin = ymin
            };
        }

    }



}
