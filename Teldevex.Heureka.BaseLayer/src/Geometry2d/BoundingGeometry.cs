using System;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    /// <summary>
    /// Functions that return a bounding box (rectangle), and or, circle for a 
    /// geometric object.
    /// </summary>
    public class BoundingGeometry
    {

        #region Bounding box for a circle

        /// <summary>
        /// Returns a bounding box (rectangle) for a circle
        /// </summary>
        /// <param name="c">a circle</param>
        /// <returns>return a bounding box for the circle</returns>
        public static RectangleF BoundingBoxCircleF(CircleF c)
        {
            return new RectangleF(c.Center.X - c.Radius, c.Center.Y - c.Radius, c.Radius * 2, c.Radius * 2);
        }


        /// <summary>
        /// Returns a bounding box (rectangle) for a circle
        /// </summary>
        /// <param name="c">a circle</param>
        /// <returns>return a bounding box for the circle</returns>
        public static Rectangle BoundingBoxCircle(Circle c)
        {
            return new Rectangle(c.Center.X - c.Radius, c.Center.Y - c.Radius, c.Radius * 2, c.Radius * 2);
        }

        #endregion

        #region Bounding box for a line segment


        /// <summary>
        /// Returns a bounding box (rectangle) for a line segment.  If the line segment
        /// is a point, a small rectangle is draw around the point.
        /// </summary>
        /// <param name="l1">Line point 1</param>
        /// <param name="l2">Line point 2</param>
        /// <returns>Returns a bounding box (rectangle) for the line segment</returns>
        public static RectangleF BoundingBoxLineSegmentF(PointF l1, PointF l2)
        {
            float left = l1.X;
            float top = l1.Y;

            if(l2.X < l1.X) { left = l2.X; }
            if(l2.Y < l1.Y) { top = l2.Y; }

            float width = Math.Abs(l1.X - l2.X);
            float height = Math.Abs(l1.Y - l2.Y);

            // A point segment gets a .001 box so PointInRectangleF and intersection tests still
            // have a non-empty area.
            if(width == 0) { width = .001f; }
            if(height == 0) { height = .001f; }
            return new RectangleF(left, top, width, height);
        }


        /// <summary>
        /// Returns a bounding box (rectangle) for a line segment
        /// </summary>
        /// <param name="l1">Line point 1</param>
        /// <param name="l2">Line point 2</param>
        /// <returns>Returns a bounding box (rectangle) for the line segment</returns>
        public static Rectangle BoundingBoxLineSegment(Point l1, Point l2)
        {
            int left = l1.X;
            int top = l1.Y;

            if(l2.X < l1.X) { left = l2.X; }
            if(l2.Y < l1.Y) { top = l2.Y; }

            // The +1 makes the integer box include both end pixels; a single point gives a 1x1
            // rectangle.
            int width = Math.Abs(l1.X - l2.X) + 1;
            int height = Math.Abs(l1.Y - l2.Y) + 1;

            return new Rectangle(left, top, width, height);

        }


        /// <summary>
        /// Returns a bounding box (rectangle) for a line segment
        /// </summary>
        /// <param name="l">the line segment</param>
        /// <returns>Returns a bounding box (rectangle) for the line segment</returns>
        public static RectangleF BoundingBoxLineSegmentF(LineSegmentF l)
        {
            return BoundingBoxLineSegmentF(l.P1, l.P2);
        }


        /// <summary>
        /// Returns a bounding box (rectangle) for a line segment
        /// </summary>
        /// <param name="l">the line segment</param>
        /// <returns>Returns a bounding rectangle for the line segment</returns>
        public static Rectangle BoundingBoxLine(LineSegment l)
        {
            return BoundingBoxLineSegment(l.P1, l.P2);
        }


        #endregion


        /// <summary>
        /// Returns a bounding box (rectangle) for a polygon.
        /// </summary>
        /// <param name="poly">the polygon</param>
        /// <returns>returns a bounding box (rectangle) for the Polygon.</returns>
        public static RectangleF BoundingBoxPolygonF(PointListF poly)
        {
            int n = poly.Count;
            // With an empty polygon the extremes stay at the float limits and the result is a
            // meaningless rectangle.
            float left = float.MaxValue;
            float right = float.MinValue;
            float top = float.MaxValue;
            float bottom = float.MinValue;

            float x, y;

            for(int i = 0; i < n; i++) {
                x = poly[i].X;
                y = poly[i].Y;
                if(x < left) { left = x; }
                if(x > right) { right = x; }
                if(y < top) { top = y; }
                if(y > bottom) { bottom = y; }
            }

            // The +1 pads width and height by one unit so the box reaches past the rightmost and
            // lowest points in pixel terms; e.g. X from 2 to 5 gives width 4.
            return new RectangleF(left, top, right - left + 1, bottom - top + 1);
        }


        /// <summary>
        /// Creates a bounding rectangle for a polygon
        /// </summary>
        /// <param name="poly">the polygon</param>
        /// <returns>the bounding rectangle</returns>
        public static RectangleF BoundingBoxPolygonF(PointListD poly)
        {
            int n = poly.Count;
            float left = float.MaxValue;
            float right = float.MinValue;
            float top = float.MaxValue;
            float bottom = float.MinValue;

            float x, y;

            for(int i = 0; i < n; i++) {
                x = (float)poly[i].X;
                y = (float)poly[i].Y;
                if(x < left) { left = x; }
                if(x > right) { right = x; }
                if(y < top) { top = y; }
                if(y > bottom) { bottom = y; }
            }

            return new RectangleF(left, top, right - left + 1, bottom - top + 1);
        }


        /// <summary>
        /// Creates a bounding circle for a rectangle
        /// </summary>
        /// <param name="rec">the rectangle</param>
        /// <returns>the bounding circle</returns>
        public static CircleF BoundingCircleRectangleF(RectangleF rec)
        {
            // Half the diagonal, centred in the rectangle; e.g. a 6x8 rectangle gives radius 5.
            float radius = (float)GeomMath.Distance(new PointF(rec.Left,
                rec.Top), new PointF(rec.Right, rec.Bottom)) / 2;
            float x = (rec.Left + rec.Right) / 2;
            float y = (rec.Top + rec.Bottom) / 2;

            return new CircleF(x, y, radius);
        }


        /// <summary>
        /// Creates a bounding circle for a rectangle
        /// </summary>
        /// <param name="rec">the rectangle</param>
        /// <returns>the bounding circle</returns>
        public static Circle BoundingCircleRectangle(Rectangle rec)
        {
            // The radius is rounded up from the integer centre to the farthest corner, so every
            // corner lies inside the circle.
            int x = (rec.Left + rec.Right) / 2;
            int y = (rec.Top + rec.Bottom) / 2;
            double dx = Math.Max(x - (double)rec.Left, rec.Right - (double)x);
            double dy = Math.Max(y - (double)rec.Top, rec.Bottom - (double)y);
            int radius = (int)Math.Ceiling(Math.Sqrt(dx * dx + dy * dy));

            return new Circle(x, y, radius);
        }

    }
}
