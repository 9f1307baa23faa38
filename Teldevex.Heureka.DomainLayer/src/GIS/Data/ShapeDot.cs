/*
 * A mutable point with X and Y coordinates; Clone copies both values through MemberwiseClone, so
 * the copy changes independently of the original.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.GIS.Data
{
    public class ShapeDot : ICloneable
    {
        private double _x;
        private double _y;

        #region ICloneable Members

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }
       
     
    }
}
