/*
 * Describes a category for one exact text value of a map attribute. Evaluate matches values equal
 * to the stored string, GetText returns that string as the legend label, and the value is
 * serialized under "Value" after the base fields.
 */
using System;
using System.Text;
using DotSpatial.Symbology;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Represents a string valued Map Property
    /// </summary>
    [Serializable]
    public class StringMapProperty: MapProperty, ISerializable, ICloneable
    {
        string _value;
        
        #region Properties
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        #endregion // Properties
        #region Instance Methods
        public override bool Evaluate(object value)
        {
            // Calls Equals on the incoming value, so a string must match exactly, case-sensitive
            // and ordinal, and a non-string object returns whatever its own Equals reports for a
            // string.
            return value.Equals(_value);
        }

        public override string GetText()
        {
            // Returned without the unit or any formatting, unlike the numeric range label.
            return _value;
        }

        public new StringMapProperty Clone()
        {
            return (StringMapProperty)MemberwiseClone();
        }

        #endregion // Instance Methods
        #region Constructors

        public StringMapProperty(string value)
        {
            _value = value;
        }

        #endregion // Constructors

        #region ISerializable Members

        private StringMapProperty(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Read with the same key that GetObjectData writes; the base constructor has already
            // restored the shared fields.
            _value = info.GetString("Value");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Value", _value);
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion // ICloneable Members
    }
}
