/*
 * Holds one true/false value as a map property category. Evaluate matches attribute values that
 * are booleans equal to the stored one, and GetText gives the legend label. Serialization adds the
 * value under "Value" after the shared base fields, and the private constructor reads it back.
 */
using System;
using DotSpatial.Symbology;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Represents a bool valued Map Property
    /// </summary>
    [Serializable]
    public class BoolMapProperty: MapProperty, ISerializable, ICloneable
    {
        private bool _value;

        #region Properties
        public bool Value
        {
            get { return _value; }
            set { _value = value; }
        }

        #endregion // Properties
        #region Instance Methods
        public override bool Evaluate(object value)
        {
            // Any input that is not a boxed bool, including null, returns false here, so the cast
            // below is only reached with a real bool.
            if (value is bool == false)
                return false;

            return (bool)_value == (bool)value;
        }

        public override string GetText()
        {
            // Gives the framework text "True" or "False", not a translated label.
            return _value.ToString();
        }

        public new BoolMapProperty Clone()
        {
            // Shallow copy that also duplicates the base fields, so the copy and the original
            // share the same PropertyInfo reference.
            return (BoolMapProperty)MemberwiseClone();
        }

        #endregion // Instance Methods
        #region Constructors
        public BoolMapProperty()
        {
        }

        #endregion // Constructors

        #region ISerializable Members

        private BoolMapProperty(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData, or deserialization throws.
            _value = info.GetBoolean("Value");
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
