using System;
using System.Linq;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.Geometry2d {
    /// <summary>
    /// Arbitrary line ax+by+c=0.
    /// </summary>
    public struct GeneralLineF {
        /// <summary>
        /// Coefficients of ax+by+c=0. All three are NaN only until ComputeABC runs; all zero means
        /// the default struct, which IsEmpty reports.
        /// </summary>
        private float a; // Constants of line equation
        private float b;
        private float c;
        public GeneralLineF(float a, float b, float c) {
            this.a = a; this.b = b; this.c = c;
        }
        /// <summary>
        /// Makes GeneralLine from LineSegment.
        /// 
        /// Example: 
		///		
		///		float angle = 30;
		///		float length = 3;
		///		PointF p0 = new PointF(2, 2);
		///		PointF p1 = new PointF(p0.X + length * (float)Math.Cos(angle), p0.Y + length * (float)Math.Sin(angle));
		///		LineSegmentF l = new LineSegmentF(p0, p1);
		///		GeneralLineF gen = new GeneralLineF(l); // forms a general line from a line segment.
        /// </summary>
        public GeneralLineF(LineSegmentF l)
            : this(float.NaN, float.NaN, float.NaN) {
            // Uses the segment's two end points, so the line runs through both of them. Equal end
            // points give a=b=c=0.
            ComputeABC(l.P1.X, l.P1.Y, l.P2.X, l.P2.Y);
        }
        /// <summary>
        /// Makes GeneralLine from LineSegment.
        /// 
        /// Example: 
		///		
		///		float angle = 30;
		///		float length = 3;
		///		Point p0 = new Point(2, 2);
		///		Point p1 = new Point(p0.X + length * (int)Math.Cos(angle), p0.Y + length * (int)Math.Sin(angle));
		///		LineSegment l = new LineSegment(p0, p1);
		///		GeneralLineF gen = new GeneralLineF(l); // forms a general line from a line segment.
        /// </summary>
        public GeneralLineF(LineSegment l)
            : this(float.NaN, float.NaN, float.NaN) {
            ComputeABC(l.P1.X, l.P1.Y, l.P2.X, l.P2.Y);
        }
        /// <summary>
        /// Returns line from two points - example:
        /// GeneralLineF line1 = new GeneralLineF(0.0, 0.0, 17.0, 16.0);
        /// </summary>
        public GeneralLineF(float x1, float y1, float x2, float y2)
            : this(float.NaN, float.NaN, float.NaN) {
            // Example: (0,0) and (17,16) give a=-16, b=17, c=0.
            ComputeABC(x1, y1, x2, y2);
        }
        /// <summary>
        /// Returns line from two points - example:
        /// 
        ///		PointF p1 = new PointF(0.0f, 0.0f);
		///		PointF p2 = new PointF(17.0f, 16.0f);
		///		GeneralLineF line1 = new GeneralLineF(p1, p2);
        /// </summary>
        public GeneralLineF(PointF p1, PointF p2)
            : this(float.NaN, float.NaN, float.NaN) {
            ComputeABC(p1.X, p1.Y, p2.X, p2.Y);
        }
        /// <summary>
        /// Returns line from two points - example:
        /// 
        ///		Point p1 = new Point(0, 0);
		///		Point p2 = new Point(17, 16);
		///		GeneralLineF line1 = new GeneralLineF(p1, p2);
        /// </summary>
        public GeneralLineF(Point p1, Point p2)
            : this(float.NaN, float.NaN, float.NaN) {
            ComputeABC(p1.X, p1.Y, p2.X, p2.Y);
        }
        /// <summary>
        /// Returns linea from point and angle - example:
        /// 
        ///		PointF p = new PointF(2.0f, 3.0f);
		///		float angle = 30;
		///		GeneralLineF line = new GeneralLineF(p, angle);
        /// </summary>
        public GeneralLineF(PointF p, float angle)
            : this(float.NaN, float.NaN, float.NaN) {
            // Angle is in degrees and is turned into radians here; the unit direction vector gives
            // the second point one unit from p.
            PointF d = new PointF((float)Math.Cos(angle * Math.PI / 180), (float)Math.Sin(angle * Math.PI / 180));
            // Direction length is 1, so for 0 degrees the line through (2,3) gets a=0, b=1, c=-3.
            ComputeABC(p.X, p.Y, p.X + d.X, p.Y + d.Y);
        }

        /// <summary>
        /// True only for a line built from two equal points or for default(GeneralLineF), where
        /// every other method divides by zero.
        /// </summary>
        public bool IsEmpty() {
            return (a == 0.0 && b == 0.0 && c == 0.0);
        }
        /// <summary>
        /// Makes distance to point from line.
        /// </summary>
        public float DistanceToPoint(PointF p) {
            // Signed distance: the sign tells which side of the line p lies on. For a=b=0 this
            // divides by zero and yields NaN or infinity.
            return (float)((a * p.X + b * p.Y + c) / Math.Sqrt(a * a + b * b));
        }
        /// <summary>
        /// Computes intersection of two lines.
        /// 
        /// Example:
        /// 
        ///		GeneralLineF line1 = new GeneralLineF(0, 0, 17.0, 16.0);
        ///		GeneralLineF line2 = new GeneralLineF(0, 1, 10.0, 17.0);
        ///		PointF? intersection = line1.PointOfIntersection(line2);
        ///		if (intersection != null) {
        ///			// line 1 intersects with line 2
        ///		}
        /// </summary>
        public PointF? PointOfIntersection(GeneralLineF line) {
            float determinant;
            // a == 0 means the line is horizontal, so x must be solved from the other line, which
            // needs line.A != 0.
            if (a == 0.0f) {
                // first line is horizontal
                if (line.A == 0.0f)
                    return null; // there is no intersection of the lines
                // Determinant of the two lines; zero means parallel or coincident lines, and both
                // cases return null.
                determinant = (line.A * b) - (line.B * a);
                if (determinant == 0.0f)
                    return null; // there is no intersection of the lines
                // Cramer's rule for y; x is then taken from whichever line has a nonzero A.
                float Yintersect = (line.C * a - line.A * c) / determinant;
                return new PointF(((-line.B / line.A) * Yintersect) - (line.C / line.A), Yintersect);
            }
            else {
                // a != 0 here, so x can be solved from this line after y is known.
                determinant = (a * line.B) - (b * line.A);
                if (determinant == 0.0f)
                    return null; // there is no intersection of the lines
                float Yintersect = (c * line.A - a * line.C) / determinant;
                // x = (-b*y - c)/a, from this line's equation.
                return new PointF(((-b / a) * Yintersect) - (c / a), Yintersect);
            }
        }

        public float A {
            get { return a; }
        }
        public float B {
            get { return b; }
        }
        public float C {
            get { return c; }
        }

        /// <summary>
        /// Direction (dx, dy) gives normal (-dy, dx); c makes (x1, y1) satisfy the equation. Equal
        /// points give a=b=c=0.
        /// </summary>
        private void ComputeABC(float x1, float y1, float x2, float y2) {
            float deltaX = x2 - x1;
            float deltaY = y2 - y1;
            a = -deltaY;
            b = deltaX;
            // Example: (1,2) to (3,5) gives dx=2, dy=3, so a=-3, b=2, c=3*1-2*2=-1.
            c = deltaY * x1 - deltaX * y1;
        }
    }
}
