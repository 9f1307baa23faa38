/*
 * Float form of a horizontal segment: two System.Drawing.PointF endpoints on one Y, built from
 * floats or from an integer HLineSegment, with length results from GeomMath returned as double.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public struct HLineSegmentF
    {
        private System.Drawing.PointF p1;
        private System.Drawing.PointF p2;

        public HLineSegmentF(float x1, float x2, float y)
        {
            p1 = new System.Drawing.PointF(x1, y);
            p2 = new System.Drawing.PointF(x2, y);
        }

        /// <summary>
        /// Each Point endpoint converts implicitly to PointF, so the shared Y and the X order of hl
        /// carry over.
        /// </summary>
        public HLineSegmentF(HLineSegment hl)
        {
            p1 = hl.P1;
            p2 = hl.P2;
        }

        public System.Drawing.PointF P1
        {
            get { return p1; }
        }

        public System.Drawing.PointF P2
        {
            get { return p2; }
        }

        /// <summary>
        /// Left returns the smaller X and Right the larger, so X1 = 2.5 and X2 = -1 give Left -1
        /// and Right 2.5.
        /// </summary>
        public float Left
        {
            get { return (p1.X > p2.X ? p2.X : p1.X); }
        }

        public float Right
        {
            get { return (p1.X > p2.X ? p1.X : p2.X); }
        }

        public float X1
        {
            get { return p1.X; }
            set { p1.X = value; }
        }

        public float X2
        {
            get { return p2.X; }
            set { p2.X = value; }
        }

        public float Y
        {
            get { return p1.Y; }
            // Writing both Y values keeps the endpoints level, which is why the getter can read p1
            // alone.
            set { p1.Y = value; p2.Y = p1.Y; }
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
