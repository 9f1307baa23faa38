/*
 * Float counterpart of LineSegment, holding two settable PointF endpoints built from floats, from
 * PointF values or from an integer LineSegment, with length results from GeomMath returned as
 * double.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public struct LineSegmentF
    {
        private System.Drawing.PointF p1;
        private System.Drawing.PointF p2;

        public LineSegmentF(float x1, float y1, float x2, float y2)
        {
            p1 = new System.Drawing.PointF(x1, y1);
            p2 = new System.Drawing.PointF(x2, y2);
        }

        public LineSegmentF(System.Drawing.PointF p1, System.Drawing.PointF p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        /// <summary>
        /// The Point endpoints of l convert implicitly to PointF, which is exact for coordinates up
        /// to 16,777,216 in magnitude.
        /// </summary>
        public LineSegmentF(LineSegment l)
        {
            p1 = l.P1;
            p2 = l.P2;
        }

        public System.Drawing.PointF P1
        {
            get { return p1; }
            set { p1 = value; }
        }

        public System.Drawing.PointF P2
        {
            get { return p2; }
            set { p2 = value; }
        }

        public double Length()
        {
            return GeomMath.Distance(p1, p2);
        }

        public double LengthSq()
        {
            return GeomMath.DistanceSq(p1, p2);
        }
    }
}
