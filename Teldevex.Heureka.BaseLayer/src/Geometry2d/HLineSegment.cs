/*
 * Holds a horizontal segment as two integer endpoints that share one Y, with each X settable on
 * its own, and passes both endpoints to GeomMath for its length results.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public struct HLineSegment
    {
        private System.Drawing.Point p1;
        private System.Drawing.Point p2;

        /// <summary>
        /// The arguments are both X values first and the shared Y last; x1 does not have to be
        /// smaller than x2.
        /// </summary>
        public HLineSegment(int x1, int x2, int y)
        {
            p1 = new System.Drawing.Point(x1, y);
            p2 = new System.Drawing.Point(x2, y);
        }

        public System.Drawing.Point P1
        {
            get { return p1; }
        }

        public System.Drawing.Point P2
        {
            get { return p2; }
        }

        /// <summary>
        /// Left and Right pick the smaller and larger X whatever the endpoint order, so X1 = 7 and
        /// X2 = 3 give Left 3 and Right 7.
        /// </summary>
        public int Left
        {
            get { return (p1.X > p2.X ? p2.X : p1.X); }
        }

        public int Right
        {
            get { return (p1.X > p2.X ? p1.X : p2.X); }
        }

        public int X1
        {
            get { return p1.X; }
            set { p1.X = value; }
        }

        public int X2
        {
            get { return p2.X; }
            set { p2.X = value; }
        }

        public int Y
        {
            get { return p1.Y; }
            // Both endpoints are written so they stay on one Y; the getter reads p1 alone because
            // P1 and P2 have no setters that could split them.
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
