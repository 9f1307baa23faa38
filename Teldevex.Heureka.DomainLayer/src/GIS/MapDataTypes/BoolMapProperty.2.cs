/*
 * Serves as a map filter and legend entry that matches one boolean value. Evaluate compares an
 * incoming object with Value, GetText shows Value as "True" or "False", and serialization adds one
 * "Value" entry after the fields the MapProperty base writes.
 */
using System;
using System.Runtime.Serialization;

using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS.MapDataTypes
{
    [Serializable]
    public class BoolMapProperty :
        MapProperty, ISerializable, ICloneable
    {
        private bool _value;

        public bool Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        public BoolMapProperty() { }

        #region Filter and image column methods

        /// <summary>
        /// Only a boxed bool can match; any other type, null included, returns false before the
        /// cast.
        /// </summary>
        public override bool Evaluate(object value)
        {
            if (!(value is bool))
                return false;
                
            return this._value == (bool)value;
        }

        public override string GetText()
        {
            return this._value.ToString();
        }

        #endregion Filter and image column methods

        #region ICloneable Members

        /// <summary>
        /// Memberwise copy, so Property and the other base references are shared with the original.
        /// </summary>
        public new BoolMapProperty Clone()
        {
            return (BoolMapProperty)this.MemberwiseClone();
        }

        #endregion

        private BoolMapProperty(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this._value = info.GetBoolean("Value");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Value", this._value);
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
