/*
 * Serves as a map filter and legend entry for one member of an enum, held as its integer value
 * plus the enum's Type. Evaluate matches a value equal to that integer, and GetText shows the
 * member's Description attribute or its name. Serialization stores the integer and the type's
 * assembly-qualified name so that the type can be found again on load.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Reflection;

using Teldevex.Heureka.DomainLayer.Forest;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS.MapDataTypes
{
    [Serializable]
    public class EnumMapProperty : MapProperty,
        ISerializable, ICloneable
    {
        private int _value;
        /// <summary>
        /// May be null after deserialization when the stored type name cannot be resolved.
        /// </summary>
        private Type _enumType;

        public int Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        #region Filter and image column methods

        public override bool Evaluate(object value)
        {
            // Calls the argument's Equals against a boxed Int32, so a boxed int with the same
            // number matches, while an argument of the enum type itself does not, because
            // Enum.Equals also compares types.
            return value.Equals(_value);
        }

        public override string GetText()
        {
            // Prefers the member's Description attribute as text, else the member name; with no
            // enum type the number itself is the text.
            if (this._enumType == null)
                return this._value.ToString();

            string text = Enum.GetName(this._enumType, this._value);

            // Example: a member declared with [Description("Pine")] shows "Pine"; a member without
            // the attribute shows its name.
            MemberInfo[] members = this._enumType.GetMember(text);
            if (members.Length > 0)
            {
                DescriptionAttribute attr =
                   (DescriptionAttribute)Attribute.GetCustomAttribute(members[0], typeof(DescriptionAttribute));

                if (attr != null)
                    return attr.Description;
            }

            return text;
        }

        #endregion Filter and image column methods

        #region ICloneable Members

        public new EnumMapProperty Clone()
        {
            return (EnumMapProperty)this.MemberwiseClone();
        }

        #endregion

        public EnumMapProperty(int value, Type enumType)
        {
            this._value = value;
            this._enumType = enumType;
        }

        private EnumMapProperty(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this._value = info.GetInt32("Value");
            string typeName = info.GetString("Type");
            // The type is looked up without throwing; if it can no longer be found it stays null
            // and GetText shows the number.
            this._enumType = Type.GetType(typeName, false);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Value", this._value);
            // The assembly-qualified name lets Type.GetType locate the enum's assembly when the
            // entry is read back.
            info.AddValue("Type", this._enumType.AssemblyQualifiedName);
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
