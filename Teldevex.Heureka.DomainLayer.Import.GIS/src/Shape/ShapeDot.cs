/*
 * Holds a mutable point whose X and Y start at zero; Clone returns a memberwise copy, which is
 * fully independent because both fields are doubles.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class ShapeDot : ICloneable
    {
        private double _x = 0.0;
        private double _y = 0.0;

        public object Clone()
        { return this.MemberwiseClone(); }

        #region Properties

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

        #endregion
    }
}
