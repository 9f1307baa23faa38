using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Geometry2d;

public class GeometryLibrary
{
    //! Compute area of polygon minus the circle segment between its first and last vertices
    public static double AreaComputation(CircleF circle, List<PointD> polygon)
    {
        //! Compute area of polynom
        var area = ShoelaceAlgorithm(polygon);
        var a = Math.Abs(area);

        var b = ComputeCircleSegment(circle, polygon[0], polygon[polygon.Count - 1]);

        return a - b;
    }

    //! Compute area of polygon that will be superimposed (intersection part) and the other part
    public static double AreaWithinSection(CircleF circle, List<PointD> polygon, out bool inside)
    {
        // Signed area, so the vertex order changes the result.
        var triangleArea = ShoelaceAlgorithm(polygon);

        var sectionLine = new Line(new PointD(polygon[polygon.Count - 1].X, polygon[polygon.Count - 1].Y), new PointD(polygon[0].X, polygon[0].Y));
        var centerLine = new Line(new PointD(polygon[polygon.Count - 1].X, polygon[polygon.Count - 1].Y), new PointD(circle.Center.X, circle.Center.Y));

        var angle = AngleBetweenLinesDirected(sectionLine, centerLine);
        var circleSectionArea = ComputeCircleSegment(circle, polygon[0], polygon[polygon.Count - 1]);

        // A negative directed angle from the chord to the line toward the center means the center
        // lies clockwise of the chord.
        inside = angle < 0;

        if (inside) //! Left side
        {
            return circleSectionArea - triangleArea;
        }

        //! Right side
        return circleSectionArea + triangleArea;
    }

    //! Get the better angle between two lines, in direction (counter-clockwise), result is in radians
    public static double AngleBetweenLinesDirected(Line l1, Line l2)
    {
        var angle = Math.Atan2(l2.Point2.Y - l2.Point1.Y, l2.Point2.X - l2.Point1.X) - Math.Atan2(l1.Point2.Y - l1.Point1.Y, l1.Point2.X - l1.Point1.X);

        // Wraps the difference of two atan2 values (range -2π..2π) back into -π..π.
        for (; angle < -Math.PI; angle += 2 * Math.PI)
        {
        }

        for (; angle > Math.PI; angle -= 2 * Math.PI)
        {
        }

        return angle;
    }

    //! AreaComputation with reversed order
    public static double AreaComputation(CircleF circle, List<PointD> polygon, bool reverse)
    {
        //! Compute area of polynom
        var area = ShoelaceAlgorithm(polygon);
        var a = Math.Abs(area);

        // !Compute segment of circle, parameters are the first and last vertices of polynom
        var b = ComputeCircleSegment(circle, polygon[0], polygon[polygon.Count - 1]);

        //! Sum areas, since the sequence of vertices are counter-clockwise
        return a + b;
    }

    /**
     * Compute area of circle segment between points
     * @param point1 first point on circle (line start)
     * @param point2 second point on circle (line end)
     * @return area of circle Segement
     */
    public static double ComputeCircleSegment(CircleF circle, PointD point1, PointD point2)
    {
        // ! Chord length
        var chordLength = Math.Sqrt(Math.Pow(point1.X - point2.X, 2) + Math.Pow(point1.Y - point2.Y, 2));
        //! Center angle
        var θ = 2 * Math.Asin(chordLength / (2 * circle.Radius));

        //! Area of circle segment between chord
        return 0.5 * (θ - Math.Sin(θ)) * Math.Pow(circle.Radius, 2);
    }

    public static double ComputeCircleSegment(CircleD circle, PointD point1, PointD point2)
    {
        // ! Chord length
        var chordLength = Math.Sqrt(Math.Pow(point1.X - point2.X, 2) + Math.Pow(point1.Y - point2.Y, 2));
        //! Center angle
        var θ = 2 * Math.Asin(chordLength / (2 * circle.Radius));

        //! Area of circle segment between chord
        return 0.5 * (θ - Math.Sin(θ)) * Math.Pow(circle.Radius, 2);
    }

    /**
     * Get Circle Segment depending on direction of line segment.
     * @param reverse left side if line segment is clockwise (default is right side)
     */
    public static double CircleSegment(CircleD circle, PointD point1, PointD point2, bool reverse)
    {
        // Swapping the endpoints flips which side of the chord the center lies on, and so which
        // piece is returned.
        if (reverse)
        {
            var temp = point1;
            point1 = point2;
            point2 = temp;
        }

        //! Right side is circle area - left side
        var rightSide = CrossProduct(new PointD(circle.Center.X, circle.Center.Y), point1, point2) > 0;

        var segment = ComputeCircleSegment(circle, point1, point2);

        if (rightSide)
        {
            return AreaOfCircle(circle) - segment;
        }

        return segment;
    }

    public static double CircleSegment(CircleF circle, PointD point1, PointD point2, bool reverse)
    {
        if (reverse)
        {
            var temp = point1;
            point1 = point2;
            point2 = temp;
        }

        //! Right side is circle area - left side
        var rightSide = CrossProduct(new PointD(circle.Center.X, circle.Center.Y), point1, point2) > 0;

        var segment = ComputeCircleSegment(circle, point1, point2);

        if (rightSide)
        {
            return AreaOfCircle(circle) - segment;
        }

        return segment;
    }

    /**
     * Compute area of polynom, positive result if counter-clockwise
     * @return If the vertices are ordered in a counter-clockwise manner(as is common), then the area is positive.If they are ordered in a clockwise manner,
     * then the area is negative.
     */
    public static double ShoelaceAlgorithm(IList<PointD> points)
    {
        var pnts = points.Count;
        var area = 0.0;
        int pj;

        for (int p = 0; p < pnts; p++)
        {
            // Wraps to index 0, so the polygon closes without repeating its first vertex.
            pj =  (p + 1) % pnts;
            area += points[p].X * points[pj].Y;
            area -= points[pj].X * points[p].Y;
        }

        area /= 2;

        return area;
    }

    public static double ShoelaceAlgorithm(PointListD points)
    {
        return ShoelaceAlgorithm(points.Take(points.Count).ToList());
    }

    //! Test if point lies in circle
    public static bool PointInCircle(CircleF circle, PointD point)
    {
        var ac = point.X - circle.Center.X;
        var bc = point.Y - circle.Center.Y;
        // The small tolerance makes points on the rim, or within about 1e-6 of squared distance,
        // count as outside.
        return ac * ac + bc * bc <= circle.Radius * circle.Radius - 0.000001;
    }

    //! Test if all points of 4 in circle
    public static bool AllPointsInCircle(CircleD circle, PointD[] points)
    {
        // Only true for exactly four inside points, so any other array length gives false.
        return points.Count(point => Intersect2D.PointInCircleD(point, circle)) == 4;
    }

    public static bool AllPointsInCircle(CircleF circle, PointF[] points)
    {
        return points.Count(point => Intersect2D.PointInCircleF(point, circle)) == 4;
    }

    public static bool CentroidInPolygon(CircleF circle, PointF[] points)
    {
        var poly = new PointListF(points);
        return Intersect2D.PointInPolygonF(circle.Center, poly);
    }

    //! Compute euclidean distance between two points
    public static double DistanceBetweenPoints(PointD p1, PointD p2)
    {
        var dx = p1.X - p2.X;
        var dy = p1.Y - p2.Y;

        return Math.Sqrt(dx * dx + dy * dy);
    }

    public static double DistanceBetweenPoints(PointF p1, PointF p2)
    {
        var dx = p1.X - p2.X;
        var dy = p1.Y - p2.Y;

        return Math.Sqrt(dx * dx + dy * dy);
    }

    //! Does line intersect circle at least once?
    public static bool CircleLineIntersection(CircleF circle, Line line)
    {
        return ComputeIntersectionPoint(circle, line).Count > 0;
    }

    public static IList<PointD> ComputeIntersectionPoint(CircleD circle, Line line)
    {
        IList<PointD> points = new List<PointD>();

        var pointA = line.Point1;
        var pointB = line.Point2;
        var pointC = circle.Center;
        var r = circle.Radius;

        var a = pointB.X - pointA.X;
        var b = pointB.Y - pointA.Y;
        var dx = pointC.X - pointA.X;
        var dy = pointC.Y - pointA.Y;

        // Solves |A + u(B-A) - C|² = r², with u taken as negative of the usual segment parameter.
        // Hence the range -1..0 and the "pointA - a*u" form below.
        var aa = a * a + b * b; //Dist Between AB
        var bb = a * dx + b * dy;
        var cc = dx * dx + dy * dy - r * r;

        var t1 = bb / aa;
        var t2 = cc / aa;

        var dd = t1 * t1 - t2;

        // Line does not intersect the circle
        if (dd < 0 || Math.Abs(dd) < 1e-10)
        {
            return points;
        }

        var sqd = Math.Sqrt(dd);
        var u1 = -t1 + sqd;
        var u2 = -t1 - sqd;

        points = new List<PointD>();

        if (u1 >= -1.0 && u1 <= 0)
        {
            points.Add(new PointD(pointA.X - a * u1, pointA.Y - b * u1));
        }

        if (u2 >= -1.0 && u2 <= 0)
        {
            points.Add(new PointD(pointA.X - a * u2, pointA.Y - b * u2));
        }

        return points;
    }

    //! Compute the intersection points of a circle and a line segment
    public static IList<PointD> ComputeIntersectionPoint(CircleF circle, Line line)
    {
        IList<PointD> v = null;
        var pointA = line.Point1;
        var pointB = line.Point2;
        var pointC = circle.Center;
        var r = circle.Radius;

        var a = pointB.X - pointA.X;
        var b = pointB.Y - pointA.Y;
        var dx = pointC.X - pointA.X;
        var dy = pointC.Y - pointA.Y;

        var aa = a * a + b * b;
        var bb = a * dx + b * dy;
        var cc = dx * dx + dy * dy - r * r;

        var t1 = bb / aa;
        var t2 = cc / aa;

        var dd = t1 * t1 - t2;

        // Line does not intersect the circle
        if (dd < 0)
        {
            return new List<PointD>();
        }

        var sqd = Math.Sqrt(dd);
        var u1 = -t1 + sqd;
        var u2 = -t1 - sqd;

        // Here too a tangent gives no points; the two roots are then filtered to the segment by
        // distance.
        if (Math.Abs(dd) < 1e-10)
        {
            v = new List<PointD>();
        }
        else
        {
            var p1 = new PointD(pointA.X - a * u1, pointA.Y - b * u1);
            var p2 = new PointD(pointA.X - a * u2, pointA.Y - b * u2);

            v = new List<PointD>
            {
                p1,
                p2
            };
        }

        return v.Where(p => isPointOnLine(p, line)).ToList();
    }

    private static bool isPointOnLine(PointD point, Line line)
    {
        // Collinearity test: the point lies on the segment when the two part lengths add up to the
        // whole.
        return Math.Abs(DistanceBetweenPoints(line.Point1, line.Point2) -
                        DistanceBetweenPoints(line.Point1, point) -
                        DistanceBetweenPoints(point, line.Point2)) < 0.000001;
    }

    /**
     * Test if point is inside a triangle
     * http://stackoverflow.com/questions/2049582/how-to-determine-if-a-point-is-in-a-triangle
     */
    public static bool IsPointInsideTriangle(PointD point, PointD[] triangle)
    {
        // Reciprocal of twice the signed triangle area. A degenerate triangle gives infinity here.
        var ΔP0 = 1.0 / (-triangle[1].Y * triangle[2].X + triangle[0].Y * (-triangle[1].X + triangle[2].X) + triangle[0].X * (triangle[1].Y - triangle[2].Y) +
                         triangle[1].X * triangle[2].Y);

        var s = ΔP0 * (triangle[2].X * triangle[0].Y - triangle[0].X * triangle[2].Y + (triangle[2].Y - triangle[0].Y) * point.X + (triangle[0].X - triangle[2].X) * point.Y);

        if (s < 0) return false;

        var t = ΔP0 * (triangle[0].X * triangle[1].Y - triangle[1].X * triangle[0].Y + (triangle[0].Y - triangle[1].Y) * point.X + (triangle[1].X - triangle[0].X) * point.Y);

        // Points on an edge are excluded by the strict comparisons.
        return t > 0 && 1 - s - t > 0;
    }

    public static double AreaOfCircle(CircleF c)
    {
        return c.Radius * c.Radius * Math.PI;
    }

    public static double AreaOfCircle(CircleD c)
    {
        return c.Radius * c.Radius * Math.PI;
    }

    public static double CrossProduct(PointD origin, PointD p1, PointD p2)
    {
        return CrossProduct(new[] { origin, p1, p2 });
    }

    public static double CrossProduct(PointD[] triangle)
    {
        // Twice the signed area of the triangle; positive when the vertices run counter-clockwise.
        return (triangle[1].X - triangle[0].X) * (triangle[2].Y - triangle[0].Y) - (triangle[2].X - triangle[0].X) * (triangle[1].Y - triangle[0].Y);
    }

    //! Check if the vertices is ordered clockwise
    public static bool IsTriangleReversed(PointD[] triangle)
    {
        return CrossProduct(triangle) < 0;
    }

    public static double AreaOfTriangle(PointD[] triangle)
    {
        return Math.Abs(CrossProduct(triangle)) * 0.5;
    }

    /**
     * Compute a point on a line from a given x or y coordinate
     * @param coordinate x or y coordinate, when line is horizontal x-value is known, when it is vertical y-value is known
     */
    public static PointD ComputePointFromCoordinate(Line line, double coordinate)
    {
        // Vertical and horizontal lines have no usable slope, so the known coordinate is placed
        // next to the reference point's other coordinate.
        if (!line.horizontal && !line.vertical)
        {
            return new PointD(coordinate, line.Y(coordinate));
        }

        if (line.vertical)
        {
            return new PointD(line.refPoint1.X, coordinate);
        }

        return new PointD(coordinate, line.refPoint1.Y);
    }

    public static double[] SolveQuadratic(double a, double b, double c)
    {
        double x1;
        double x2;

        var D = b * b - 4 * a * c;

        if (D > 0)
        {
            x1 = (-b + Math.Sqrt(D)) / (2 * a);
            x2 = (-b - Math.Sqrt(D)) / (2 * a);

            return new[] { x1, x2 };
        }

        if (D < 0)
        {
            return new double[] { };
        }


        x1 = (-b + Math.Sqrt(D)) / (2 * a);

        return new[] { x1 };
    }

    //! Order points from smalest x-value to largest and returns a string with the character associated with each ordered points,
    //! such as ABC
    public static string GetIntersectionPointPattern(IList<double> points)
    {
        var pnts = points.Count;

        string[] tempChars;
        string[] characters;

        if (pnts == 4)
        {
            characters = new[] { "A", "B", "C", "D" };
            tempChars = new string[4];
        }

        else
        {
            characters = new[] { "A", "B", "C", "D", "E", "F" };
            tempChars = new string[6];
        }

        IList<double> orderedPoints = new List<double>();

        // Duplicate values throw in the initializer, because the dictionary keys must be unique.
        var pointDictionary = new Dictionary<double, string>();

        if (pnts == 4)
        {
            pointDictionary = new Dictionary<double, string>
            {
                //! Points
                { points[0], "A" },
                { points[1], "B" },
                { points[2], "C" },
                { points[3], "D" }
            };

            orderedPoints = points.OrderBy(x => x).ToList();
        }
        else //! Points 6
        {
            pointDictionary = new Dictionary<double, string>
            {
                //! Points
                { points[0], "A" },
                { points[1], "B" },
                { points[2], "C" },
                { points[3], "D" },
                { points[4], "E" },
                { points[5], "F" }
            };

            orderedPoints = points.OrderBy(x => x).ToList();
        }

        for (var i = 0; i < pnts; i++)
        {
            for (var j = 0; j < pnts; j++)
            {
                if (Math.Abs(orderedPoints[i] - points[j]) < double.Epsilon)
                {
                    tempChars[j] = characters[i]; //! Input x value on order according to alphabet
                }
            }
        }

        // This overwrites every entry filled by the loop above, so the result is the input labels
        // listed in ascending order of value.
        for (var i = 0; i < pnts; i++)
        {
            tempChars[i] = pointDictionary[orderedPoints[i]];
        }


        return string.Join("", tempChars);
    }

    /**
     * Compute the area of circle intersection with a triangle
     * @param points triangle points
     * @param circle
     * The observing position of each circle must be the center of the circle
     */
    public static double ComputeCircleTriangleOverlap2(PointD[] points, CircleD circle)
    {
        if (points.Length != 3)
        {
            throw new Exception("Triangle must have exactly 3 points");
        }

        // The method depends on the first vertex being the circle center; exact equality is
        // required.
        if (!points[0].X.Equals(circle.Center.X) || !points[0].Y.Equals(circle.Center.Y))
        {
            throw new Exception("points[0] must be circle center");
        }

        var triangleLines = new Line[3];
        triangleLines[0] = new Line(points[0], points[1]);
        triangleLines[1] = new Line(points[1], points[2]);
        triangleLines[2] = new Line(points[2], points[0]);

        var intersectionsByLine = new PointD[3][];

        var walkalong = new List<Tuple<PointD, bool>>();
        // An intersection that matches the previous vertex exactly replaces it and is marked as an
        // intersection, so no zero-length steps are recorded.
        void addToWalkAlong(PointD x, bool intersection)
        {
            if (walkalong.Count == 0 || walkalong[walkalong.Count - 1].Item1 != x)
            {
                walkalong.Add(new Tuple<PointD, bool>(x, intersection));
            }
            else
            {
                walkalong[walkalong.Count - 1] = new Tuple<PointD, bool>(x, true);
            }
        }

        for (var i = 0; i < 3; ++i)
        {
            addToWalkAlong(triangleLines[i].Point1, false);
            intersectionsByLine[i] = ComputeIntersectionPoint(circle, triangleLines[i]).ToArray();
            foreach (var p in intersectionsByLine[i])
            {
                addToWalkAlong(p, true);
            }
        }

        var areas = new List<PointD[]>();
        PointD[] area4 = null;

        var segment = new List<PointD>();
        bool reach_intersection = false;
        for (int i = 0; i < walkalong.Count; i++)
        {
            var left = walkalong[i];
            var right = walkalong[(i + 1) % walkalong.Count];
            // A run starts at an intersection followed by a non-intersection. It collects the
            // vertices outside the circle until the next intersection closes it.
            if (!reach_intersection && left.Item2 && !right.Item2)
            {
                reach_intersection = true;
                segment.Add(left.Item1);
            }
            else if (reach_intersection)
            {
                segment.Add(left.Item1);
                if (left.Item2)
                {
                    // A three-point run is a corner cut off outside the circle. A four-point run
                    // means the circle crosses the far edge twice.
                    if (segment.Count == 3)
                    {
                        areas.Add(segment.ToArray());
                    }
                    else if (segment.Count == 4)
                    {
                        area4 = segment.ToArray();
                    }
                    segment.Clear();
                    reach_intersection = false;
                }
            }
        }

        if (area4 != null)
        {
            var points4 = new PointD[] { points[0], area4[0], area4[3] };

            // Area of the fan from the center to the two crossings, plus the circle piece beyond
            // that chord.
            return AreaOfTriangle(points4) + CircleSegment(circle, area4[3], area4[0], IsTriangleReversed(points4));
        }

        var area = AreaOfTriangle(points);

        foreach (var p in areas)
        {
            // Each corner outside the circle is removed, but the circle segment under its chord is
            // kept.
            area -= AreaOfTriangle(p) - CircleSegment(circle, p[2], p[0], IsTriangleReversed(p));
        }

        return area;
    }
}
