using System;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    /// <summary>
    /// Functions that return information about the geometric objects in 
    /// this namespace
    /// </summary>
    public class GeomMath
    {
        #region Distance-related methods

        #region Distance between two points
        /// <summary>
        /// Returns the distance between two points
        /// </summary>
        /// <param name="p1">point 1</param>
        /// <param name="p2">point 2</param>
        /// <returns>the distance between the two points</returns>
        public static double Distance(PointF p1, PointF p2)
        {
            // Differences are taken in float before widening, so large coordinates lose precision
            // before the square root.
            float x = p1.X - p2.X;
            float y = p1.Y - p2.Y;
            return Math.Sqrt((x * x) + (y * y));
        }


        /// <summary>
        /// Returns the distance between two points
        /// </summary>
        /// <param name="x1">x coordinate of the first point</param>
        /// <param name="y1">y coordinate of the first point</param>
        /// <param name="x2">x coordinate of the second point</param>
        /// <param name="y2">y coordinate of the second point</param>
        /// <returns>the distance between the two points</returns>
        public static double Distance(float x1, float y1, float x2, float y2)
        {
            float x = x1 - x2;
            float y = y1 - y2;
            return Math.Sqrt((x * x) + (y * y));
        }


        /// <summary>
        /// Returns the squared distance between two points
        /// </summary>
        /// <param name="x1">x coordinate of the first point</param>
        /// <param name="y1">y coordinate of the first point</param>
        /// <param name="x2">x coordinate of the second point</param>
        /// <param name="y2">y coordinate of the second point</param>
        /// <returns>the SQUARED DISTANCE between the two points</returns>
        public static double DistanceSq(float x1, float y1, float x2, float y2)
        {
            float x = x1 - x2;
            float y = y1 - y2;
            return (x * x) + (y * y);
        }


        /// <summary>
        /// returns the squared distance between two points
        /// </summary>
        /// <param name="p1">point 1</param>
        /// <param name="p2">point 2</param>
        /// <returns>the SQUARED DISTANCE between the two points</returns>
        public static double DistanceSq(PointF p1, PointF p2)
        {
            float x = p1.X - p2.X;
            float y = p1.Y - p2.Y;
            return (x * x) + (y * y);
        }


        /// <summary>
        /// Returns the squared distance between two points
        /// </summary>
        /// <param name="p1">point 1</param>
        /// <param name="p2">point 2</param>
        /// <returns>the SQUARED DISTANCE between the two points</returns>
        public static double DistanceSq(PointD p1, PointD p2)
        {
            double x = p1.X - p2.X;
            double y = p1.Y - p2.Y;
            return (x * x) + (y * y);
        }


        #endregion
        #endregion

        /// <summary>
        /// Finds the area of a circle.
        /// </summary>
        /// <param name="c">the circle</param>
        /// <returns>returns the area of the circle</returns>
        public static double Area(CircleF c)
        {
            return Math.PI * c.Radius * c.Radius;
        }


        /// <summary>
        /// Finds the area of a rectangle
        /// </summary>
        /// <param name="rec">the rectangle</param>
        /// <returns>the area of the rectangle</returns>
        public static double Area(RectangleF rec)
        {
            return rec.Width * rec.Height;
        }

        /// <summary>
        /// Normalises a vector to a unit.
        /// </summary>
        /// <param name="vec">vector to normalise</param>
        /// <returns>normalised vector</returns>
        public static PointF Normalize(PointF vec)
        {
            //Calculate current distance
            float x = (float)Math.Sqrt((vec.X * vec.X) + (vec.Y * vec.Y));

            // Vectors shorter than 1e-8 are returned unchanged rather than divided by almost zero.
            if(x > 1e-8) {
                vec.X = vec.X / x;
                vec.Y = vec.Y / x;
            }

            return vec;
        }

        /// <summary>
        /// Determines the percentage of a circle's area that is in a containing polygon
        /// </summary>
        /// <param name="c">circle c</param>
        /// <param name="poly">the containing polygon</param>
        /// <param name="numSamples">number of samples to draw in case for a Monte Carlo estimation of 
        /// the result (largely used when c and poly intersect)</param>
        /// <returns>the percentage of the circle's area that is in the polygon.  If random sampling is used
        /// (when the circle intersects the polygon border) a mean will be reported.  This range is 0 to 1.</returns>
        public static float PercentageOfCircleInPolygon(CircleF c, PointListF poly, int numSamples)
        {
            float res = float.NaN;

            int n = poly.Count;
            bool center = Intersect2D.PointInPolygonF(c.Center, poly);
            bool intersect = false;

            // As in CirclePolygonF, the loop includes the closing edge to poly[0].
            if(n > 1) {
                LineSegmentF seg = new LineSegmentF(poly[0], poly[1]);
                for(int i = 1; i <= n; i++) {
                    seg.P2 = poly[i % n];
                    intersect = Intersect2D.LineSegmentCircleF(seg, c);
                    if(intersect) {
                        break;
                    }
                    seg.P1 = seg.P2;
                }
            }

            // Without an edge crossing, the circle is wholly inside or wholly outside, so the
            // centre test decides it; a polygon lying fully inside the circle has its end points in
            // the circle and so counts as a crossing.
            if(!intersect) {
                if(center) {
                    res = 1;
                } else {
                    res = 0;
                }
            } else {
                // At least one sample is drawn so the division below is never by zero.
                if(numSamples < 1) {
                    numSamples = 1;
                }

                int m = 0;
                // A new Random is created on each call, so results vary between calls.
                Random r = new Random();
                PointF p = new PointF(-1, -1);
                for(int i = 0; i < numSamples; i++) {
                    float t = (float)(2 * Math.PI * r.NextDouble());
                    // u is drawn from the square root so samples are uniform over the circle's
                    // area and the estimate gives an area-weighted share.
                    float u = (float)(c.Radius * Math.Sqrt(r.NextDouble()));
                    p.X = c.Center.X + (float)(u * Math.Cos(t));
                    p.Y = c.Center.Y + (float)(u * Math.Sin(t));
                    if(Intersect2D.PointInPolygonF(p, poly)) { m++; }
                }

                res = ((float)m) / ((float)numSamples);
            }

            return res;
        }

    }
}
