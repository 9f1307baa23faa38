/*
 * Holds a circle with a PointD center and a double radius, both settable after construction, and
 * can be built from coordinates, from a PointD or from an integer Circle.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public struct CircleD
    {
        private PointD center;
        private double radius;

        public CircleD(double x, double y, double r)
        {
            center = new PointD(x, y);
            radius = r;
        }

        public CircleD(PointD c, double r)
        {
            center = c;
            radius = r;
        }

        /// <summary>
        /// Each int coordinate and the int radius convert exactly to double, so Circle(3, 4, 5)
        /// becomes center (3, 4) with radius 5.0.
        /// </summary>
        public CircleD(Circle c)
        {
            center = new PointD(c.Center.X, c.Center.Y);
            radius = c.Radius;
        }

        public PointD Center
        {
            get { return center; }
            set { center = value; }
        }

        public double Radius
        {
            get { return radius; }
            set { radius = value; }
        }
    }
}
