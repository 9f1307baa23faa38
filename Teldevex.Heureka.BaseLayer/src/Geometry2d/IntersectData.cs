namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    /// <summary>
    /// Provides a simple mechanism to hold intersection data if intersection
    /// methods are modified to provide more information about the intersection.
    /// </summary>
    public class IntersectData
    {
        private PointListF _plist;
        private bool _isect;

        /// <summary>
        /// constructs an intersection data object and initialises an array for intersection 
        /// points
        /// </summary>
        /// <param name="num">number of intersection points that an object can hold (must be >0)</param>
        public IntersectData(int num)
        {
            _plist = new PointListF(num);
            _isect = false;
        }

        #region properties
        /// <summary>
        /// gets a collection of intersection points
        /// </summary>
        public PointListF PointList
        {
            get { return _plist; }
        }

        /// <summary>
        /// Gets or sets a boolean indicating whether an intersection occured.
        /// </summary>
        public bool IntersectionOccurred
        {
            get { return _isect; }
            set { _isect = value; }
        }
        #endregion

    }
}
