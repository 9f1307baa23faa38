using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Light weight class to represent two values. also contains a static funciton to fetch the
    /// values in a enum as enums and strings.
    /// </summary>
    public class NameValuePair
    {
        private object _name;
        private object _value;

        /// <summary>
        /// The display name comes from ResourceEnumConverter and the value is the enum itself.
        /// </summary>
        public static NameValuePair FromEnum(Enum e)
        {
            return new NameValuePair(ComponentModel.ResourceEnumConverter.ConvertToString(e), e);
        }

        /// <summary>
        /// Returns a list of name value pairs for the values of an enum type,
        /// of enums, list of strings and in combination with stringIfNull
        /// nullable values.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="stringIfNullable"></param>
        /// <returns></returns>
        public static IList<NameValuePair> FromEnumType(Type t, string stringIfNullable = "")
        {
            Array values;

            // A Nullable enum type lists the values of its underlying enum.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
                values = Enum.GetValues(Nullable.GetUnderlyingType(t));
            else
                values = Enum.GetValues(t);
            object[] enumValues = new object[values.Length];
            values.CopyTo(enumValues, 0);

            var list = new List<NameValuePair>();
            // For a Nullable enum an entry with a null value is put first, shown with the text
            // given in stringIfNullable.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
                list.Add(new NameValuePair(stringIfNullable, null));

            // Values keep the order returned by Enum.GetValues, which is sorted by their
            // underlying numbers.
            list.AddRange(enumValues.Select(t1 => FromEnum(t1 as Enum)));
            return list;
        }

        public NameValuePair(object name, object value)
        {
            _name = name;
            _value = value;
        }

        [Browsable(true)]
        public object Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [Browsable(true)]
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
