using System;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    /// <summary>
    /// A collection of functions that determine if geometric objects overlap
    /// </summary>
    public class Intersect2D
    {
        /// <summary>
        /// Bit flags for the Cohen-Sutherland outcodes; the values match the literal masks 0x1,
        /// 0x2, 0x4 and 0x8 used in ClipLineToRectangle and RectangleOutCode, so changing one means
        /// changing the literals too.
        /// </summary>
        private enum OutCode : byte
        {
            Top = 1,
            Bottom = 2,
            Right = 4,
            Left = 8,
        }


        /// <summary>
        /// Returns true if a point is in a circle
        /// </summary>
        /// <param name="p">point p</param>
        /// <param name="c">circle c</param>
        /// <returns>boolean: true (yes) false (no)</returns>
        public static bool PointInCircleD(PointD p, CircleD c)
        {
            // Compares squared distances so no square root is taken; a point exactly on the circle
            // counts as inside.
            return GeomMath.DistanceSq(c.Center, p) <= c.Radius * c.Radius;
        }

        /// <summary>
        /// Returns true if a point is in a circle
        /// </summary>
        /// <param name="p">point p</param>
        /// <param name="c">circle c</param>
        /// <returns>boolean: true (yes) false (no)</returns>
        public static bool PointInCircleF(PointF p, CircleF c)
        {
            return GeomMath.DistanceSq(c.Center, p) <= c.Radius * c.Radius;
        }

        /// <summary>
        /// Returns true if a point is in a circle
        /// </summary>
        /// <param name="p">point p</param>
        /// <param name="c">circle c</param>
        /// <returns>boolean: true (yes) false (no)</returns>
        public static bool PointInCircle(Point p, Circle c)
        {
            // With int radius the product is computed in int, so a radius above 46340 overflows.
            return GeomMath.DistanceSq(c.Center, p) <= c.Radius * c.Radius;
        }

        /// <summary>
        /// Returns true if a point is in a rectangle
        /// </summary>
        /// <param name="p">the point</param>
        /// <param name="rec">the rectangle</param>
        /// <returns>boolean: true (yes) false (no)</returns>
        public static bool PointInRectangleF(PointF p, RectangleF rec)
        {
            bool inx = false;
            bool iny = false;
            // Both edges are inclusive, so a point on the right or bottom edge counts as inside
            // even though RectangleF.Contains would exclude it.
            if(p.X >= rec.Left && p.X <= rec.Right) { inx = true; }
            if(p.Y >= rec.Top && p.Y <= rec.Bottom) { iny = true; }
            return inx && iny;
        }

        /// <summary>
        /// Returns true if a point is in a rectangle
        /// </summary>
        /// <param name="p">the point</param>
        /// <param name="rec">the rectangle</param>
        /// <returns>boolean: true (yes) false (no)</returns>
        public static bool PointInRectangle(Point p, Rectangle rec)
        {
            bool inx = false;
            bool iny = false;
            if(p.X >= rec.Left && p.X <= rec.Right) { inx = true; }
            if(p.Y >= rec.Top && p.Y <= rec.Bottom) { iny = true; }
            return inx && iny;
        }


        /// <summary>
        /// Returns true if a point is in a polygon. Does not work if poly has colinear or redundant points or if p is on a boundary of poly.
        /// </summary>
        /// <param name="p">the point</param>
        /// <param name="poly">the polygon, may be concave</param>
        /// <returns>boolean: true (yes) false (no) | Polygon should not be self-intersecting and is assumed to have no holes.
        /// Point only in the interior of the polygon will be found by this test.</returns>
        public static bool PointInPolygonF(PointF p, PointListF poly)
        {
            bool inpoly = false;
            // Counts crossings of a ray cast from p toward +X; an odd count means inside (even-odd
            // rule).
            int toggle = 0;

            float x = 0;
            int n = poly.Count;

            // A list of fewer than three points never contains anything, so the result is false.
            if(n > 2) {

                PointF point1 = poly[0];

                PointF point2;
                // Runs i up to n so that i % n wraps back to poly[0] and the closing edge from the
                // last point to the first is tested.
                for(int i = 1; i <= n; i++) {
                    point2 = poly[i % n];

                    // The strict lower bound with an inclusive upper bound counts a vertex shared
                    // by two edges once, not twice, when the ray passes through it.
                    if(p.Y > Math.Min(point1.Y, point2.Y)) {
                        if(p.Y <= Math.Max(point1.Y, point2.Y)) {
                            if(p.X <= Math.Max(point1.X, point2.X)) {
                                // Horizontal edges are skipped; they would divide by zero and
                                // never cross a horizontal ray properly.
                                if(point1.Y != point2.Y) {
                                    // X where the edge crosses the horizontal line y = p.Y, e.g.
                                    // edge (0,0)-(4,4) at p.Y = 2 gives x = 2.
                                    x = ((p.Y - point1.Y) * (point2.X - point1.X) / (point2.Y
                                        - point1.Y)) + point1.X;
                                    // A vertical edge already passed the Max-X test, so it counts
                                    // without comparing to x.
                                    if(point1.X == point2.X || p.X <= x) {
                                        toggle++;
                                    }
                                }
                            }
                        }
                    }
                    point1 = point2;
                }
            }
            if(toggle % 2 == 1) {
                inpoly = true;
            }
            return inpoly;
        }


        /// <summary>
        /// Returns true if a point is in a polygon. Does not work if poly has colinear or redundant points or if p is on a boundary of poly.
        /// </summary>
        /// <param name="p">the point</param>
        /// <param name="poly">the polygon, may be concave</param>
        /// <returns>boolean: true (yes) false (no) | Polygon should not be self-intersecting and is assumed to have no holes.
        /// Point only in the interior of the polygon will be found by this test.</returns>
        public static bool PointInPolygonD(PointD p, PointListD poly)
        {
            bool inpoly = false;
            int toggle = 0;

            double x = 0;
            int n = poly.Count;
            // l is not used by the rest of this method.
            Line l = new Line(p, new PointD(poly.Left - 1, poly.Top - 1));

            if(n > 2) {

                PointD point1 = poly[0];

                PointD point2;
                for(int i = 1; i <= n; i++) {
                    point2 = poly[i % n];

                    if(p.Y > Math.Min(point1.Y, point2.Y)) {
                        if(p.Y <= Math.Max(point1.Y, point2.Y)) {
                            if(p.X <= Math.Max(point1.X, point2.X)) {
                                // double.Epsilon is the smallest positive double, so this is in
                                // effect an exact inequality test, not a tolerance.
                                if(Math.Abs(point1.Y - point2.Y) > double.Epsilon) {
                                    x = ((p.Y - point1.Y) * (point2.X - point1.X) / (point2.Y
                                         - point1.Y)) + point1.X;
                                    if(Math.Abs(point1.X - point2.X) < double.Epsilon || p.X <= x) {
                                        toggle++;
                                    }
                                }
                            }
                        }
                    }
                    point1 = point2;
                }
            }
            if(toggle % 2 == 1) {
                inpoly = true;
            }
            return inpoly;
        }



        /// <summary>
        /// Returns true if a point is in a polygon. Does not work if poly has colinear or redundant points or if p is on a boundary of poly.
        /// </summary>
        /// <param name="p">the point</param>
        /// <param name="poly">the polygon, may be concave</param>
        /// <returns>boolean: true (yes) false (no) | Polygon should not be self-intersecting and is assumed to have no holes.
        /// Point only in the interior of the polygon will be found by this test.</returns>
        public static bool PointInPolygon(Point p, PointList poly)
        {
            // Converts to double precision and delegates, so integer polygons follow the same
            // boundary rules as PointInPolygonD.
            PointListD newPoly = new PointListD(poly);
            return PointInPolygonD(new PointD(p.X, p.Y), newPoly);
        }



        /// <summary>
        /// Returns true if two rectangles overlap
        /// </summary>
        /// <param name="rec1">rectangle 1</param>
        /// <param name="rec2">rectangle 2</param>
        /// <returns>true if the rectangles overlap</returns>
        public static bool RectangleRectangleF(RectangleF rec1, RectangleF rec2)
        {
            bool collision = rec1.IntersectsWith(rec2);
            if(!collision) {
                // Adds an inclusive-edge check on top of IntersectsWith, so rectangles that only
                // touch at a top-left corner can count as overlapping.
                if(PointInRectangleF(new PointF(rec1.Left, rec1.Top), rec2)) { collision = true; }
                if(PointInRectangleF(new PointF(rec2.Left, rec2.Top), rec1)) { collision = true; }
            }
            return collision;
        }


        /// <summary>
        /// Returns true if two rectangles overlap
        /// </summary>
        /// <param name="rec1">rectangle 1</param>
        /// <param name="rec2">rectangle 2</param>
        /// <returns>true if the rectangles overlap</returns>
        public static bool RectangleRectangle(Rectangle rec1, Rectangle rec2)
        {
            // Relies on the implicit conversion from Rectangle to RectangleF.
            return RectangleRectangleF(rec1, rec2);
        }


        /// <summary>
        /// Returns true if two circles overlap.
        /// </summary>
        /// <param name="c1">circle 1</param>
        /// <param name="c2">circle 2</param>
        /// <returns>true if the circles overlap</returns>
        public static bool CircleCircleF(CircleF c1, CircleF c2)
        {
            // Despite the name this holds the squared sum of the radii; circles that just touch
            // count as overlapping.
            float diameter = (c1.Radius + c2.Radius) * (c1.Radius + c2.Radius);
            return (GeomMath.DistanceSq(c1.Center, c2.Center) <= diameter);
        }


        /// <summary>
        /// Returns true if two circles overlap.
        /// </summary>
        /// <param name="c1">circle 1</param>
        /// <param name="c2">circle 2</param>
        /// <returns>true if the circles overlap</returns>
        public static bool CircleCircle(Circle c1, Circle c2)
        {
            // Int arithmetic; large radii can overflow the square.
            int diameter = (c1.Radius + c2.Radius) * (c1.Radius + c2.Radius);
            return (GeomMath.DistanceSq(c1.Center, c2.Center) <= diameter);
        }


        /// <summary>
        /// Returns true if a horizontal line segment and a circle overlap.
        /// </summary>
        /// <param name="hl">the horizontal line</param>
        /// <param name="circ">the circle</param>
        /// <returns>true if the line and circle overlap</returns>
        public static bool HLineSegmentCircleF(HLineSegmentF hl, CircleF circ)
        {
            bool collision = false;

            //If either of the end points is in the circle
            if(PointInCircleF(hl.P1, circ)) { collision = true; }
            if(PointInCircleF(hl.P2, circ)) { collision = true; }

            //If it's possible that the line intersects the circle with no end points in the circle
            if(!collision) {
                // Strict bounds: if the circle centre's X is not strictly between the ends, the
                // nearest point is an end point, already tested above.
                if(hl.Left < circ.Center.X) {
                    if(hl.Right > circ.Center.X) {
                        // Substitutes y = hl.Y into the circle equation, giving x^2 + Bx + C = 0;
                        // a real root exists when B^2/4 - C >= 0.
                        double B = -2 * circ.Center.X;
                        double C = (hl.Y * hl.Y) - (2 * hl.Y * circ.Center.Y) + (circ.Center.X * circ.Center.X) + (circ.Center.Y * circ.Center.Y) - (circ.Radius * circ.Radius);

                        // Because X of the centre lies inside the segment, any real root means the
                        // line meets the circle within the segment span.
                        if(Math.Sign(((B * B) / 4) - C) >= 0) { collision = true; }
                    }
                }
            }
            return collision;
        }


        /// <summary>
        /// Returns true if a horizontal line segment and a circle overlap.
        /// </summary>
        /// <param name="hl">the horizontal line segment</param>
        /// <param name="circ">the circle</param>
        /// <returns>true if the line and circle overlap</returns>
        public static bool HLineSegmentCircle(HLineSegment hl, Circle circ)
        {
            return HLineSegmentCircleF(new HLineSegmentF(hl), new CircleF(circ));
        }


        /// <summary>
        /// Returns true if a polygon and a circle overlap.
        /// </summary>
        /// <param name="c">the circle</param>
        /// <param name="poly">the polygon (may be concave)</param>
        /// <returns>true if the circle and polygon overlap</returns>
        public static bool CirclePolygonF(CircleF c, PointListF poly)
        {
            int n = poly.Count;
            // Covers the case of a circle wholly inside the polygon, where no vertex or edge
            // touches it.
            bool intersect = PointInPolygonF(c.Center, poly);

            for(int i = 0; i < n; i++) {
                // Covers a polygon wholly inside the circle.
                intersect = intersect || PointInCircleF(poly[i], c);
            }

            bool collision = false;

            // The edge pass runs only when neither containment test hit; one point (n == 1) gets
            // no edge test.
            if(!intersect && n > 1) {
                LineSegmentF seg = new LineSegmentF(poly[0], poly[1]);
                // As in PointInPolygonF, i runs to n so that the closing edge back to poly[0] is
                // included.
                for(int i = 1; i <= n; i++) {
                    seg.P2 = poly[i % n];
                    collision = LineSegmentCircleF(seg, c);
                    if(collision) {
                        break;
                    }
                    seg.P1 = seg.P2;
                }
            }
            return collision || intersect;
        }


        /// <summary>
        /// Returns true if a polygon and a circle overlap.
        /// </summary>
        /// <param name="c">the circle</param>
        /// <param name="poly">the polygon (may be concave)</param>
        /// <returns>true if the circle and polygon overlap</returns>
        public static bool CirclePolygon(Circle c, PointList poly)
        {
            return CirclePolygonF(new CircleF(c), new PointListF(poly));
        }



        /// <summary>
        /// Returns true if a rectangle and a circle overlap.
        /// </summary>
        /// <param name="rec">the rectangle</param>
        /// <param name="c">the circle</param>
        /// <returns>true if the rectangle and circle overlap</returns>
        public static bool RectangleCircleF(RectangleF rec, CircleF c)
        {
            // The centre-in-rectangle and corner-in-circle tests cover the cases of one shape
            // containing the other.
            bool collision = (PointInRectangleF(c.Center, rec)
                            || PointInCircleF(new PointF(rec.Left, rec.Top), c)
                            || PointInCircleF(new PointF(rec.Right, rec.Top), c)
                            || PointInCircleF(new PointF(rec.Right, rec.Bottom), c)
                            || PointInCircleF(new PointF(rec.Left, rec.Bottom), c));
            if(!collision) {

                // Each edge is then tested; these only matter when the circle crosses an edge
                // without holding a corner.
                collision = collision || VLineSegmentCircleF(new VLineSegmentF(rec.Top, rec.Bottom, rec.Left), c);
                collision = collision || VLineSegmentCircleF(new VLineSegmentF(rec.Top, rec.Bottom, rec.Right), c);
                collision = collision || HLineSegmentCircleF(new HLineSegmentF(rec.Left, rec.Right, rec.Top), c);
                collision = collision || HLineSegmentCircleF(new HLineSegmentF(rec.Left, rec.Right, rec.Bottom), c);
            }
            return collision;
        }


        /// <summary>
        /// Returns true if a rectangle and a circle overlap.
        /// </summary>
        /// <param name="rec">the rectangle</param>
        /// <param name="c">the circle</param>
        /// <returns>true if the rectangle and circle overlap</returns>
        public static bool RectangleCircle(Rectangle rec, Circle c)
        {
            return RectangleCircleF(rec, new CircleF(c));
        }


        /// <summary>
        /// Returns true if a rectangle and a polygon overlap.
        /// </summary>
        /// <param name="rec">the rectangle</param>
        /// <param name="poly">the polygon (may be concave)</param>
        /// <returns>true if the rectangle and polygon overlap</returns>
        public static bool RectanglePolygonF(RectangleF rec, PointListF poly)
        {
            // Any rectangle corner inside the polygon means overlap; corners on the polygon
            // boundary are not detected by PointInPolygonF.
            bool collision = PointInPolygonF(new PointF(rec.Left, rec.Top), poly);
            collision = collision || PointInPolygonF(new PointF(rec.Right, rec.Top), poly);
            collision = collision || PointInPolygonF(new PointF(rec.Right, rec.Bottom), poly);
            collision = collision || PointInPolygonF(new PointF(rec.Left, rec.Bottom), poly);

            if(!collision) {
                int i;
                for(i = 0; i < poly.Count; i++) {
                    // Any polygon vertex inside the rectangle, boundaries included, means overlap.
                    collision = collision || PointInRectangleF(poly[i], rec);
                }
            }
            int n = poly.Count;
            // Last resort: edges crossing the rectangle with no vertex inside either shape, e.g. a
            // thin diagonal polygon through it.
            if(!collision && n > 1) {
                bool isect = false;
                LineSegmentF seg = new LineSegmentF(poly[0], poly[1]);
                for(int i = 1; i <= n; i++) {
                    seg.P2 = poly[i % n];
                    isect = LineSegmentRectangleF(seg, rec);
                    if(isect) {
                        break;
                    }
                    seg.P1 = seg.P2;
                }
                collision |= isect;
            }

            return collision;
        }

        /// <summary>
        /// Returns true if a vertical line segment and a circle overlap.
        /// </summary>
        /// <param name="vl">the vertical line</param>
        /// <param name="circ">the circle</param>
        /// <returns>true if the line and circle overlap</returns>
        public static bool VLineSegmentCircleF(VLineSegmentF vl, CircleF circ)
        {
            bool collision = false;

            //If either of the end points is in the circle
            if(PointInCircleF(vl.P1, circ)) { collision = true; }
            if(PointInCircleF(vl.P2, circ)) { collision = true; }

            //If it's possible that the line intersects the circle with no end points in the circle
            if(!collision) {
                // Mirror of HLineSegmentCircleF with X and Y swapped: the centre's Y must lie
                // strictly inside the segment's Y range.
                if(vl.Top < circ.Center.Y) {
                    if(vl.Bottom > circ.Center.Y) {
                        double B = -2 * circ.Center.Y;
                        double C = (vl.X * vl.X) - (2 * vl.X * circ.Center.X) + (circ.Center.Y * circ.Center.Y) + (circ.Center.X * circ.Center.X) - (circ.Radius * circ.Radius);

                        if(Math.Sign(((B * B) / 4) - C) >= 0) { collision = true; }
                    }
                }
            }
            return collision;
        }


        /// <summary>
        /// Returns true if a vertical line segment and a circle overlap.
        /// </summary>
        /// <param name="vl">the vertical line</param>
        /// <param name="circ">the circle</param>
        /// <returns>true if the line and circle overlap</returns>
        public static bool VLineSegmentCircle(VLineSegment vl, Circle circ)
        {
            return VLineSegmentCircleF(new VLineSegmentF(vl), new CircleF(circ));
        }



        /// <summary>
        /// Returns true if a circle and line segment overlap
        /// </summary>
        /// <param name="l">the line segment</param>
        /// <param name="circ">the circle</param>
        /// <returns>true if the line and circle overlap</returns>
        public static bool LineSegmentCircleF(LineSegmentF l, CircleF circ)
        {
            bool collision = false;

            //If either of the end points is in the circle
            if(PointInCircleF(l.P1, circ)) { collision = true; }
            if(PointInCircleF(l.P2, circ)) { collision = true; }

            //If it's possible that the line intersects the circle with no end points in the circle
            if(!collision) {
                // The dominant axis is picked so the slope m stays within [-1, 1] and a vertical
                // segment never divides by zero.
                float yDif = (l.P2.Y - l.P1.Y);
                float xDif = (l.P2.X - l.P1.X);

                //More horizontal than vertical
                if(Math.Abs(xDif) >= Math.Abs(yDif)) {
                    //intersection with left or right boundary of circle is possible
                    float x1 = Math.Min(l.P1.X, l.P2.X);
                    float x2 = Math.Max(l.P1.X, l.P2.X);
                    // X of the point on the line closest to the centre; it must lie strictly inside
                    // the segment span, otherwise the closest point is an end point, already tested.
                    double t = (((circ.Center.X - l.P1.X) * (double)xDif) + ((circ.Center.Y - l.P1.Y) * (double)yDif)) / (((double)xDif * xDif) + ((double)yDif * yDif));
                    double footX = l.P1.X + (t * xDif);
                    if(x1 < footX) {
                        if(x2 > footX) {
                            //The equation of the line is y = mx + k
                            double m = yDif / xDif;
                            double k = l.P1.Y - (m * l.P1.X);
                            //(x-ccx)^2 + (mx + k - cy)^2 - r^2 = 0
                            //After some manipulation of the equation 
                            //ax^2 + bx + c = 0
                            //where a, b, and c are given by
                            double a = (1 + (m * m));
                            double b = ((2 * m * k) - (2 * circ.Center.X) - (2 * m * circ.Center.Y));
                            double c = ((k * k) - (2 * k * circ.Center.Y) + (circ.Center.X * circ.Center.X) + (circ.Center.Y * circ.Center.Y) - (circ.Radius * circ.Radius));
                            //If there is a real solution b/(4a)-c/a should be greater than or equal to zero
                            if(Math.Sign(((b * b) / (4 * a * a)) - (c / a)) >= 0) { collision = true; }
                        }
                    }
                } else {
                    //intersection with top or bottom boundary of circle is possible
                    float y1 = Math.Min(l.P1.Y, l.P2.Y);
                    float y2 = Math.Max(l.P1.Y, l.P2.Y);
                    double t = (((circ.Center.X - l.P1.X) * (double)xDif) + ((circ.Center.Y - l.P1.Y) * (double)yDif)) / (((double)xDif * xDif) + ((double)yDif * yDif));
                    double footY = l.P1.Y + (t * yDif);
                    if(y1 < footY) {
                        if(y2 > footY) {
                            //The equation of the line is x = my + k
                            double m = xDif / yDif;
                            double k = l.P1.X - (m * l.P1.Y);
                            //(x-ccx)^2 + (mx + k - cy)^2 - r^2 = 0
                            //After some manipulation of the equation 
                            //ay^2 + by + c = 0
                            //where a, b, and c are given by
                            double a = (1 + (m * m));
                            double b = ((2 * m * k) - (2 * circ.Center.Y) - (2 * m * circ.Center.X));
                            double c = ((k * k) - (2 * k * circ.Center.X) + (circ.Center.Y * circ.Center.Y) + (circ.Center.X * circ.Center.X) - (circ.Radius * circ.Radius));
                            //If there is a real solution b/(4a)-c/a should be greater than or equal to zero
                            if(Math.Sign(((b * b) / (4 * a * a)) - (c / a)) >= 0) { collision = true; }
                        }
                    }
                }
            }
            return collision;
        }



        /// <summary>
        /// Returns true if a circle and line segment overlap
        /// </summary>
        /// <param name="l">the line segment</param>
        /// <param name="circ">the circle</param>
        /// <returns>true if the line and circle overlap</returns>
        public static bool LineSegmentCircle(LineSegment l, Circle circ)
        {
            return LineSegmentCircleF(new LineSegmentF(l.P1, l.P2), new CircleF(circ.Center, circ.Radius));
        }


        /// <summary>
        /// Returns true if a circle and poly line overlap
        /// </summary>
        /// <param name="pl">the poly line</param>
        /// <param name="c">the circle</param>
        /// <returns>true if the poly line and circle overlap</returns>
        public static bool PolyLineCircleF(PointListF pl, CircleF c)
        {
            bool collision = false;
            int n = pl.Count;
            if(n > 1) {
                LineSegmentF seg = new LineSegmentF(pl[0], pl[1]);
                // Unlike the polygon tests this stops at n - 1, so there is no closing segment
                // from the last point back to the first.
                for(int i = 1; i < n; i++) {
                    seg.P2 = pl[i];
                    collision = LineSegmentCircleF(seg, c);
                    if(collision) {
                        break;
                    }
                    seg.P1 = seg.P2;
                }
            }
            return collision;
        }


        /// <summary>
        /// Returns true if a circle and poly line overlap
        /// </summary>
        /// <param name="pl">the poly line</param>
        /// <param name="c">the circle</param>
        /// <returns>true if the poly line and circle overlap</returns>
        public static bool PolyLineCircle(PointList pl, Circle c)
        {
            return PolyLineCircleF(new PointListF(pl), new CircleF(c));
        }


        #region Rectangle intersect line(segment)
        /// <summary>
        /// Returns true if a line segment and rectangle overlap
        /// </summary>
        /// <param name="l">the line segment</param>
        /// <param name="rec">the rectangle</param>
        /// <returns>true if the line and rectangle overlap</returns>
        public static bool LineSegmentRectangleF(LineSegmentF l, RectangleF rec)
        {
            // A segment fully inside the rectangle crosses no edge, so the end points are checked
            // first.
            if(PointInRectangleF(l.P1, rec) || PointInRectangleF(l.P2, rec)) { return true; }

            if(LineSegmentLineSegmentF(l, new LineSegmentF(rec.Left, rec.Top, rec.Right, rec.Top))) { return true; }
            if(LineSegmentLineSegmentF(l, new LineSegmentF(rec.Right, rec.Top, rec.Right, rec.Bottom))) { return true; }
            if(LineSegmentLineSegmentF(l, new LineSegmentF(rec.Left, rec.Bottom, rec.Right, rec.Bottom))) { return true; }
            if(LineSegmentLineSegmentF(l, new LineSegmentF(rec.Left, rec.Top, rec.Left, rec.Bottom))) { return true; }

            return false;
        }

        /// <summary>
        /// Same test with caller-supplied edge segments, letting a caller reuse them over many
        /// segments; they must match rec's edges.
        /// </summary>
        public static bool LineSegmentRectangleF(LineSegmentF l, RectangleF rec, LineSegmentF top, LineSegmentF right, LineSegmentF bottom, LineSegmentF left)
        {
            if(PointInRectangleF(l.P1, rec) || PointInRectangleF(l.P2, rec)) { return true; }

            if(LineSegmentLineSegmentF(l, top)) { return true; }
            if(LineSegmentLineSegmentF(l, right)) { return true; }
            if(LineSegmentLineSegmentF(l, bottom)) { return true; }
            if(LineSegmentLineSegmentF(l, left)) { return true; }

            return false;
        }

        public static bool LineSegmentRectangle(LineSegment l, Rectangle rec)
        {
            return Intersect2D.LineSegmentRectangleF(new LineSegmentF(l), rec);
        }

        #endregion

        #region Line-line intersection
        /// <summary>
        /// Returns true if two line segments overlap
        /// </summary>
        /// <param name="l1">line 1</param>
        /// <param name="l2">line 2</param>
        /// <returns>true if lines overlap</returns>
        public static bool LineSegmentLineSegmentF(LineSegmentF l1, LineSegmentF l2)
        {
            // Intersects the infinite lines, then requires the point to lie in both segments'
            // bounding boxes.
            GeneralLineF l = new GeneralLineF(l1);
            GeneralLineF m = new GeneralLineF(l2);
            PointF? p = l.PointOfIntersection(m);
            // No point means parallel (or coincident) lines; collinear overlapping segments are
            // therefore reported as not intersecting.
            if(!p.HasValue) {
                return false;
            }
            // BoundingBoxLineSegmentF pads a zero width or height to .001 so that horizontal and
            // vertical segments still contain their own points.
            return Intersect2D.PointInRectangleF(p.Value, BoundingGeometry.BoundingBoxLineSegmentF(l1))
                    && Intersect2D.PointInRectangleF(p.Value, BoundingGeometry.BoundingBoxLineSegmentF(l2));
        }

        /// <summary>
        /// Returns true if two line segments overlap
        /// </summary>
        /// <param name="l1">line 1</param>
        /// <param name="l2">line 2</param>
        /// <returns>true if lines overlap</returns>
        public static bool LineSegmentLineSegment(LineSegment l1, LineSegment l2)
        {
            return Intersect2D.LineSegmentLineSegmentF(new LineSegmentF(l1), new LineSegmentF(l2));
        }
        #endregion

        #region Methods for rasterising vector objects
        public static bool VLineSegmentHLineSegmentF(VLineSegmentF vl, HLineSegmentF hl)
        {
            bool isect = false;
            // All bounds inclusive, so segments touching at an end point intersect.
            if(hl.Y >= vl.Top && hl.Y <= vl.Bottom && hl.Left <= vl.X && hl.Right >= vl.X) {
                isect = true;
            }
            return isect;
        }

        public static bool VLineSegmentHLineSegment(VLineSegment vl, HLineSegment hl)
        {
            return VLineSegmentHLineSegmentF(new VLineSegmentF(vl), new HLineSegmentF(hl));
        }
        #endregion

        #region Experimental methods--

        #region Clip methods


        /// <summary>
        /// Returns true if a gevin line segment intersects a rectangle.  If it does the line is clipped
        /// to the rectangle.
        /// </summary>
        /// <param name="p1">start of the line segment</param>
        /// <param name="p2">end of the line segment</param>
        /// <param name="rec">clipping rectangle</param>
        /// <returns>true if the line segment intersects the rectangle</returns>
        public static bool ClipLineToRectangle(ref Point p1, ref Point p2, Rectangle rec)
        {
            int x1, y1, x2, y2;
            byte outcode1, outcode2, outcodeOut;
            bool accept = false, done = false;

            // store points in temporary variables
            x1 = p1.X;
            y1 = p1.Y;

            x2 = p2.X;
            y2 = p2.Y;

            //Set out codes.  Code represents which boundary the point lies outside of.
            outcode1 = RectangleOutCode(x1, y1, rec);
            outcode2 = RectangleOutCode(x2, y2, rec);

            do {
                // Both ends inside: nothing left to clip.
                if((outcode1 | outcode2) == 0) {
                    // Trivial accept and exit
                    accept = true;
                    done = true;
                } else if((outcode1 & outcode2) > 0) {
                    // Trivial reject and exit
                    done = true;
                } else {
                    //Failed both tests, so calculate the line segment to clip
                    //from an outside point to an intersection with a clip edge

                    //Get outside point
                    outcodeOut = (outcode1 > 0) ? outcode1 : outcode2;
                    int x, y;

                    //Calculate intersection
                    //The following monstrosity clips a line to a boundary.  It does so by
                    //Y coord. along the edges, or X coord. along top and bottom edges
                    if((outcodeOut & 0x1) > 0)       //line based on top edge
                      {
                        // Integer division truncates, so clipped coordinates can be off by one
                        // from the exact crossing. The y2 - y1 divisor is non-zero here because
                        // the ends lie on different sides of the top edge.
                        x = x1 + (x2 - x1) * (rec.Top - y1) / (y2 - y1);
                        y = rec.Top;
                    } else if((outcodeOut & 0x2) > 0) {
                        x = x1 + (x2 - x1) * (rec.Bottom - y1) / (y2 - y1);
                        y = rec.Bottom;
                    } else if((outcodeOut & 0x4) > 0) {
                        y = y1 + (y2 - y1) * (rec.Right - x1) / (x2 - x1);
                        x = rec.Right;
                    } else {
                        y = y1 + (y2 - y1) * (rec.Left - x1) / (x2 - x1);
                        x = rec.Left;
                    }

                    // When both ends share an outcode value the first branch is taken; the updated
                    // end is then re-classified.
                    if(outcodeOut == outcode1) {
                        x1 = x;
                        y1 = y;
                        outcode1 = RectangleOutCode(x1, y1, rec);
                    } else {
                        x2 = x;
                        y2 = y;
                        outcode2 = RectangleOutCode(x2, y2, rec);
                    }
                }
            } while(!done);

            if(accept) {
                p1.X = x1;
                p1.Y = y1;
                p2.X = x2;
                p2.Y = y2;

            }
            return accept;

        }


        /// <summary>
        /// Determines which boundaries of a rectangle a point lies outside of.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="rec">clipping rectangle</param>
        /// <returns>outcode of the point</returns>
        private static byte RectangleOutCode(int x, int y, Rectangle rec)
        {
            byte outcode = 0; //initialise outcode

            // compare x and y co-ordinates against rectangle coordinates
            if(y > rec.Bottom) {
                outcode |= 0x2;
            } else if(y < rec.Top) { outcode |= 0x1; }

            if(x > rec.Right) {
                outcode |= 0x4;
            } else if(x < rec.Left) { outcode |= 0x8; }

            return outcode;

        }




        #endregion
        #endregion
    }
}
