/*
 * Describes a numeric category as a closed range from MinValue to MaxValue. Evaluate tests whether
 * a double attribute value lies inside it, and GetText builds a range label with the property's
 * unit from the base class. double.MinValue and double.MaxValue act as sentinels for a missing
 * lower or upper bound. Both bounds are serialized after the base fields.
 */
using System;
using DotSpatial.Symbology;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Represents a double valued map property
    /// </summary>
    [Serializable]
    public class DoubleMapProperty: MapProperty, ISerializable, ICloneable
    {
        private double _minValue;
        private double _maxValue;

        #region Properties
        public double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        #endregion // Properties

        #region Instance Methods

        public override bool Evaluate(object value)
        {
            // Only a boxed double matches; a boxed int or float of the same number fails the type
            // test and returns false.
            if (value is double)
            {
                double x = (double)value;
                // Both ends are inclusive, e.g. with bounds 10 and 20 the values 10 and 20 both
                // match, so two adjacent ranges that share a boundary both accept that boundary
                // value.
                return x >= _minValue && x <= _maxValue;
            }

            return false;
        }

        public override string GetText()
        {
            string unit = GetUnit();

            // The scale comes from a positive lower bound, otherwise from the size of the upper
            // bound, so a range starting at 0 or below, or at the double.MinValue sentinel, is
            // formatted by its upper end.
            double scale = _minValue > 0 ? _minValue : Math.Abs(_maxValue);
            // Larger numbers get fewer decimals: scale 12.5 gives Log10 1.09, truncated to 1, so
            // "N2"; scale 12345 gives 3 - 4 = -1, clamped to 0; scale 0.5 gives Log10 -0.3,
            // truncated to 0, so 3 digits; a zero scale also uses 3.
            int decDigits = scale > 0 ? Math.Max( 0, 3 - (int)Math.Log10(scale)) : 3;
            string strMin = _minValue.ToString("N" + decDigits);
            string strMax = _maxValue.ToString("N" + decDigits);

            // Exact comparison with the sentinel, so only a bound set to exactly double.MinValue
            // counts as unbounded.
            if (_minValue == double.MinValue)
            {
                // lower bound, check upper
                if (_maxValue == double.MaxValue)
                    return "All";

                // upper bound
                return "< " + strMax + " " + unit;
            }
            // one segment
            // upper bound, check lower
            if (_maxValue == double.MaxValue)
                return "> " + strMin + " " + unit;

            // E.g. bounds 12.5 and 50 give "12.50 - 50.00" followed by the unit; the "N" format
            // also inserts the current culture's group separators.
            return strMin + " - " + strMax + " " + unit;
        }

        #endregion // Instance Methods
        #region Constructors
        public DoubleMapProperty()
        {
        }
        #endregion // Constructors

        #region ISerializable Members

        private DoubleMapProperty(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Key names must not collide with the keys the base class writes.
            _minValue = info.GetDouble("MinValue");
            _maxValue = info.GetDouble("MaxValue");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("MinValue", _minValue);
            info.AddValue("MaxValue", _maxValue);
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        public new DoubleMapProperty Clone()
        {
            return (DoubleMapProperty)MemberwiseClone();
        }
     
        #endregion // ICloneable Members
    }
}
