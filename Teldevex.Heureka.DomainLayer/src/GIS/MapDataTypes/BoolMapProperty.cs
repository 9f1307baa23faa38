/*
 * A map styling rule that matches an attribute value only when it is a bool equal to the stored
 * Value, and shows that value as text. It makes shallow copies through both its typed Clone and
 * ICloneable. It saves and restores Value under the key "Value", alongside whatever the base class
 * writes.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.GIS.MapDataTypes
{
    /// <summary>
    /// Represents a map style property for boolean values, evaluating to true if a feature's attribute 
    /// matches the specified boolean value.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class supports serialization and cloning operations needed for map styling and storage.
    /// </para>
    /// </remarks>
    [Serializable]
    public class BoolMapProperty : MapProperty, System.Runtime.Serialization.ISerializable, ICloneable
    {
        #region Fields

        private bool _value;
        /// <summary>
        /// Gets or sets the boolean value to compare against when evaluating features.
        /// </summary>
        public bool Value { get { return _value; } set { _value = value; } }
        #endregion

        #region Constructors

        public BoolMapProperty()
        { }

        #endregion

        #region Methods

        public override bool Evaluate(object value)
        {
            // Only a boxed bool can match; null, the number 1 or the string "True" all give false.
            // Example: with Value true, Evaluate(true) returns true and Evaluate(false) returns
            // false.
            if (!(value is bool))
                return false;

            return _value == (bool)value;

        }

        public override string GetText()
        {
            // bool.ToString gives "True" or "False".
            return _value.ToString();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a shallow copy of this boolean map property.
        /// </summary>
        /// <returns>A new BoolMapProperty that is a copy of this instance.</returns>
        public new BoolMapProperty Clone() => (BoolMapProperty)this.MemberwiseClone();

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Used by the serializer. The base constructor restores its own state first, and the key
        /// read here must match the one written in GetObjectData.
        /// </summary>
        private BoolMapProperty(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            _value = info.GetBoolean("Value");
        }
        /// <summary>
        /// Populates a SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The SerializationInfo to populate with data.</param>
        /// <param name="context">The destination context of the serialization.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Value", _value);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Routes the interface call to the typed Clone, so both give the same shallow copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
