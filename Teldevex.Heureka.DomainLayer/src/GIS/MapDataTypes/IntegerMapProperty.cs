/*
 * Serves as a map filter and legend entry for a closed range of Int32 values. Evaluate tests a
 * boxed int against MinValue and MaxValue inclusive. GetText builds the legend label, treating
 * Int32.MinValue and Int32.MaxValue as open ends. The two bounds are serialized after the base
 * fields.
 */
using System;
using System.Runtime.Serialization;

using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS.MapDataTypes
{
    [Serializable]
    public class IntegerMapProperty : 
        MapProperty, ISerializable, ICloneable
    {
        private int _minValue;
        private int _maxValue;

        public int MinValue
        {
            get { return this._minValue; }
            set { this._minValue = value; }
        }

        public int MaxValue
        {
            get { return this._maxValue; }
            set { this._maxValue = value; }
        }

        #region Filter and image column methods

        public override bool Evaluate(object value)
        {
            // Only a boxed Int32 matches; long, short, double and null all return false.
            if (value is System.Int32)
            {
                int it = (int)value;
                return (it >= this._minValue) && (it <= this._maxValue);
            }

            return false;
        }

        public override string GetText()
        {
            string unitStr = GetUnit();

            // Examples with min 5: max Int32.MaxValue gives ">= 5", max 5 gives "5" and max 9
            // gives "5 - 9", each followed by a space and the unit. Int32.MinValue together with
            // Int32.MaxValue gives "All" with no unit.
            if (this._minValue == Int32.MinValue)
            {
                if (this._maxValue == Int32.MaxValue)
                    return "All";
                return "<= " + this._maxValue.ToString() + " " + unitStr;
            }

            if (this._maxValue == Int32.MaxValue)
                return ">= " + this._minValue.ToString() + " " + unitStr;

            if (this._minValue == this._maxValue)
                return this._minValue.ToString() + " " + unitStr;

            return this._minValue.ToString() + " - " + this._maxValue.ToString() + " " + unitStr;

        }

        #endregion Filter and image column methods

        #region ICloneable Members

        /// <summary>
        /// Memberwise copy; the base's Property reference is shared with the original.
        /// </summary>
        public new IntegerMapProperty Clone()
        {
            return (IntegerMapProperty)this.MemberwiseClone();
        }

        #endregion

        public IntegerMapProperty() { }

        /// <summary>
        /// These key names must match the ones written in GetObjectData.
        /// </summary>
        private IntegerMapProperty(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this._minValue = info.GetInt32("MinValue");
            this._maxValue = info.GetInt32("MaxValue");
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
