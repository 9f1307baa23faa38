/*
 * Holds a segment between two integer System.Drawing.Point endpoints, each settable in any order,
 * and passes both to GeomMath for its length and squared-length results.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public struct LineSegment
    {
        private System.Drawing.Point p1;
        private System.Drawing.Point p2;

        public LineSegment(int x1, int y1, int x2, int y2)
        {
            p1 = new System.Drawing.Point(x1, y1);
            p2 = new System.Drawing.Point(x2, y2);
        }

        /// <summary>
        /// The parameters share the field names, so this. is needed to assign the fields rather
        /// than the parameters.
        /// </summary>
        public LineSegment(System.Drawing.Point p1, System.Drawing.Point p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        public System.Drawing.Point P1
        {
            get { return p1; }
            set { p1 = value; }
        }

        public System.Drawing.Point P2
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
