/*
 * Holds the dots of one hole ring, which GetRegion tests to exclude points from its outer polygon.
 */
using System.Collections.Generic;

using Teldevex.Heureka.DomainLayer.GIS.Data;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class ShapePolygonHole
    {
        private List<ShapeDot> _listDots;

        /// <summary>
        /// Setting null is harmless, because the next get replaces it with an empty list, which
        /// isInsidePolygon treats as containing nothing.
        /// </summary>
        public List<ShapeDot> Dots
        {
            get
            {
                if (_listDots == null)
                {
                    _listDots = new List<ShapeDot>();
                }

                return _listDots;
            }

            set
            {
                _listDots = new List<ShapeDot>();
                _listDots = value;
            }
        }
    }
}
