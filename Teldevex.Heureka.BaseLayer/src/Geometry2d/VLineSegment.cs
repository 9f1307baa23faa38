/*
 * Holds a vertical segment as two integer endpoints that share one X, with each Y settable on its
 * own, and passes both endpoints to GeomMath for its length results.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public struct VLineSegment
    {
        private System.Drawing.Point p1;
        private System.Drawing.Point p2;

        /// <summary>
        /// The arguments are both Y values first and the shared X last, the reverse of the Point
        /// constructor order.
        /// </summary>
        public VLineSegment(int y1, int y2, int x)
        {
            p1 = new System.Drawing.Point(x, y1);
            p2 = new System.Drawing.Point(x, y2);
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
        /// Top is the smaller Y and Bottom the larger, matching System.Drawing's downward Y axis,
        /// so Y1 = 10 and Y2 = 4 give Top 4 and Bottom 10.
        /// </summary>
        public int Top
        {
            get { return (p1.Y > p2.Y ? p2.Y : p1.Y); }
        }

        public int Bottom
        {
            get { return (p1.Y > p2.Y ? p1.Y : p2.Y); }
        }

        public int Y1
        {
            get { return p1.Y; }
            set { p1.Y = value; }
        }

        public int Y2
        {
            get { return p2.Y; }
            set { p2.Y = value; }
        }

        public int X
        {
            get { return p1.X; }
            // Both endpoints get the new X so the segment stays vertical; P1 and P2 have no
            // setters, so this is the only way X changes.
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
