/*
 * Describes a category for an enumeration value, held as its int plus an optional enum Type.
 * Evaluate compares attribute values with the stored int, and GetText turns the int into the
 * member's Description attribute text, its member name, or the bare number. The type is serialized
 * by assembly-qualified name and looked up again on load.
 */
using System;
using System.Text;
using DotSpatial.Symbology;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Represents an Enum valued map property
    /// </summary>
    [Serializable]
    public class EnumMapProperty: MapProperty, ISerializable, ICloneable
    {
        private int _value;
        /// <summary>
        /// May be null, either when passed as null to the constructor or when the serialized type
        /// could not be found; GetText then shows the plain number.
        /// </summary>
        private Type _enumType;

        #region Properties
        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
        #endregion // Properties
        #region Instance Methods

        public override bool Evaluate(object value)
        {
            // The given object's own Equals decides, so a boxed int with the same number matches,
            // while a boxed enum or another numeric type depends on that type's Equals with an
            // int.
            return value.Equals(_value);
        }

        public override string GetText()
        {
            if (_enumType == null)
                return _value.ToString();

            // E.g. for a member B = 2 marked [Description("Second")], a stored 2 gives "B" here
            // and "Second" below; without the attribute "B" is returned.
            string itemName = System.Enum.GetName(_enumType, _value);

            // try to get the description attribute
            MemberInfo[] info = _enumType.GetMember(itemName);
            if (info.Length > 0)
            {
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(info[0], typeof(DescriptionAttribute));

                if (attribute != null)
                    return attribute.Description;
            }

            return itemName;
        }

        public new EnumMapProperty Clone()
        {
            return (EnumMapProperty)MemberwiseClone();
        }

        #endregion // Instance Methods
        #region Constructors

        public EnumMapProperty(int value, Type enumType)
        {
            _value = value;
            _enumType = enumType;
        }

        #endregion // Constructors

        #region ISerializable Members

        private EnumMapProperty(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _value = info.GetInt32("Value");
            string typeName = info.GetString("Type");
            // Passing false makes Type.GetType return null instead of throwing when the type
            // cannot be found, so loading still succeeds and the label falls back to the number.
            _enumType = Type.GetType(typeName, false);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Value", _value);
            // The assembly-qualified name lets Type.GetType find the enum outside the current
            // assembly.
            info.AddValue("Type", _enumType.AssemblyQualifiedName);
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
