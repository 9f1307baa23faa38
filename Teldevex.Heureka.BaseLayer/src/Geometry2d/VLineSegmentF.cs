/*
 * Float form of a vertical segment: two PointF endpoints on one X, built from floats or from an
 * integer VLineSegment, exposing Top and Bottom and length results from GeomMath.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public struct VLineSegmentF
    {
        private System.Drawing.PointF p1;
        private System.Drawing.PointF p2;

        public VLineSegmentF(float y1, float y2, float x)
        {
            p1 = new System.Drawing.PointF(x, y1);
            p2 = new System.Drawing.PointF(x, y2);
        }

        /// <summary>
        /// The int endpoints convert implicitly to PointF, keeping the shared X and the Y order of
        /// vl.
        /// </summary>
        public VLineSegmentF(VLineSegment vl)
        {
            p1 = vl.P1;
            p2 = vl.P2;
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
        /// Top and Bottom order the Y values, so Y1 = 0.5 and Y2 = -2 give Top -2 and Bottom 0.5.
        /// </summary>
        public float Top
        {
            get { return (p1.Y > p2.Y ? p2.Y : p1.Y); }
        }

        public float Bottom
        {
            get { return (p1.Y > p2.Y ? p1.Y : p2.Y); }
        }

        public float Y1
        {
            get { return p1.Y; }
            set { p1.Y = value; }
        }

        public float Y2
        {
            get { return p2.Y; }
            set { p2.Y = value; }
        }

        public float X
        {
            get { return p1.X; }
            // The setter writes both points so they stay on one vertical line, which is why the
            // getter can read p1 alone.
            set { p1.X = value; p2.X = p1.X; }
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
