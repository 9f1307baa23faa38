/*
 * Holds a circle as a float System.Drawing.PointF center and a float radius, both settable, and
 * can be built from floats, from a PointF or from an integer Circle.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public struct CircleF {
        private System.Drawing.PointF center;
        private float radius;

        public CircleF(float x, float y, float r) {
            center = new System.Drawing.PointF(x,y);
            radius = r;
        }

        public CircleF(System.Drawing.PointF c, float r) {
            center = c;
            radius = r;
        }
        
        /// <summary>
        /// The Point center converts implicitly to PointF and the int radius widens to float;
        /// values beyond 16,777,216 in magnitude can round.
        /// </summary>
        public CircleF(Circle c) {
            center = c.Center;
            radius = c.Radius;
        }

        public System.Drawing.PointF Center {
            get { return center; }
            set { center = value; }
        }

        public float Radius {
            get { return radius; }
            set { radius = value; }
        }
    }
}
