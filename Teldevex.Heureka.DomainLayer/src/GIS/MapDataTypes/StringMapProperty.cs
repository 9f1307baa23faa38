/*
 * A MapProperty holding a string value. It serializes the base data plus a "Value" entry and reads
 * that entry back in its private constructor; Evaluate matches an argument against the value with
 * Equals.
 */
using System;
using System.Text;
using System.Runtime.Serialization;


namespace Teldevex.Heureka.DomainLayer.GIS.MapDataTypes
{
    [Serializable()]
    public class StringMapProperty : MapProperty, ISerializable, ICloneable
    {

        private string _value;

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Returns true if the supplied value is equal to this.Value
        /// </summary>
        public override bool Evaluate(object value)
        {
            // Equals is called on the argument, so a null argument throws NullReferenceException.
            return value.Equals(_value);
        }

        public override string GetText()
        {
            return _value;
        }

        #region Clone
        public StringMapProperty Clone()
        {
            // Shallow copy: every field, including those of the base class, is copied as it is.
            return (StringMapProperty)this.MemberwiseClone();
        }
        #endregion //clone

        public StringMapProperty(string value) : base()
        {
            _value = value;
        }

        private StringMapProperty(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _value = info.GetString("Value");
        }

        /// <summary>
        /// Serialize the property to the specified info.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Value", _value);
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            // Explicit interface implementation, so ICloneable callers get the same copy as the
            // typed Clone.
            return Clone();
        }

        #endregion

    }
}
