/*
 * Holds four independent double bounds of an axis-aligned box as plain read-write properties, with
 * no check that a minimum stays at or below its maximum.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    /// <summary>
    /// Summary description for BBox.
    /// </summary>
    public class BBox
    {
        private double _XMin;
        private double _XMax;
        private double _YMin;
        private double _YMax;

        /// <summary>
        /// Leaves every bound at 0, so a new box is a point at the origin until set.
        /// </summary>
        public BBox()
        {

        }

        public double XMin
        {
            get { return _XMin; }
            set { _XMin = value; }
        }

        public double XMax
        {
            get { return _XMax; }
            set { _XMax = value; }
        }

        public double YMin
        {
            get { return _YMin; }
            set { _YMin = value; }
        }

        public double YMax
        {
            get { return _YMax; }
            set { _YMax = value; }
        }
    }
}
