/*
 * Serves as a map filter and legend entry for a closed range of floating-point values. Evaluate
 * tests a double or float against MinValue and MaxValue inclusive. GetText turns the range into
 * legend text, treating Double.MinValue and Double.MaxValue as open ends. The two bounds are
 * serialized after the base fields under "MinValue" and "MaxValue".
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS.MapDataTypes
{
    [Serializable]
    public class DoubleMapProperty : 
        MapProperty, ISerializable, ICloneable
    {
        private double _minValue;
        private double _maxValue;

        public double MinValue
        {
            get { return this._minValue; }
            set { this._minValue = value; }
        }

        public double MaxValue
        {
            get { return this._maxValue; }
            set { this._maxValue = value; }
        }

        #region Filter and image column methods

        /// <summary>
        /// Both bounds are inclusive; a float widens to double before comparing, and any other
        /// type, integers included, never matches.
        /// </summary>
        public override bool Evaluate(object value)
        {
            if (value is double)
            {
                double db = (double)value;
                return (db >= this._minValue) && (db <= this._maxValue);
            }

            else if (value is float)
            {
                float ft = (float)value;
                return (ft >= this._minValue) && (ft <= this._maxValue);
            }

            return false;
        }

        public override string GetText()
        {
            String unitStr = GetUnit();

            // Decimals shrink as the minimum grows: 5 gives 3, 150 gives 1, 5000 gives 0. A
            // minimum below 1 gives more decimals; a minimum of zero or below uses the maximum's
            // size instead, and 3 decimals when that is zero too.
            double scale = this._minValue > 0 ? this._minValue : Math.Abs(this._maxValue);
            // Worked case: MinValue = Double.MinValue and MaxValue = 10 give scale 10 and Log10 1,
            // so dec = 2 and the text is "< 10.00" plus the unit, with separators from the current
            // culture.
            int dec = scale > 0 ? Math.Max(0, 3 - (int)Math.Log10(scale)) : 3;
            string minStr = this._minValue.ToString("N" + dec);
            string maxStr = this._maxValue.ToString("N" + dec);

            // Double.MinValue and Double.MaxValue mark open ends: both open gives "All", and one
            // open end gives a "<" or ">" label that leaves out the open bound.
            if (this._minValue == Double.MinValue)
            {
                if (this._maxValue == Double.MaxValue)
                    return "All";
                return "< " +  maxStr + " " + unitStr;
                
            }

            if (this._maxValue == Double.MaxValue)
                return "> " + minStr + " " + unitStr;

            return minStr + " - " + maxStr + " " + unitStr;

        }

        #endregion Filter and image column methods

        #region ICloneable Members

        public new DoubleMapProperty Clone()
        {
            return (DoubleMapProperty)this.MemberwiseClone();
        }

        #endregion

        public DoubleMapProperty() { }

        /// <summary>
        /// Reads the keys that GetObjectData writes; the base constructor restores the shared
        /// fields first.
        /// </summary>
        private DoubleMapProperty(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this._minValue = info.GetDouble("MinValue");
            this._maxValue = info.GetDouble("MaxValue");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("MinValue", this._minValue);
            info.AddValue("MaxValue", this._maxValue);
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
