using System;
using System.Globalization;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.Import
{
    /// <summary>
    /// Reads the cells of the imported files. Each Assign method hands the value of a cell to its
    /// setter: a blank cell gives the default, or leaves the setter uncalled when there is no
    /// default; a cell that is no such value throws a FormatException (an OverflowException when the
    /// number is too large), which the importers report for the cell's row and column. Numbers take
    /// a point or a comma as decimal mark (InputHelper.ReplaceDecimalSeparator).
    /// </summary>
    public static partial class CommonFunctions
    {
        public static void AssignIntValue(string s, Action<int> property, int? defaultValue = null)
        {
            assign(s, property, defaultValue, t => int.Parse(t, NumberStyles.Integer, CultureInfo.InvariantCulture));
        }

        public static void AssignPositiveIntValue(string s, Action<int> property, int? defaultValue = null)
        {
            assign(s, property, defaultValue, t => positive(int.Parse(t, NumberStyles.Integer, CultureInfo.InvariantCulture), t));
        }

        public static void AssignFloatValue(string s, Action<float> property, float? defaultValue = null)
        {
            assign(s, property, defaultValue, t => (float)parseDouble(t));
        }

        public static void AssignPositiveFloatValue(string s, Action<float> property, float? defaultValue = null)
        {
            assign(s, property, defaultValue, t => (float)positive(parseDouble(t), t));
        }

        public static void AssignDoubleValue(string s, Action<double> property, double? defaultValue = null)
        {
            assign(s, property, defaultValue, parseDouble);
        }

        public static void AssignPositiveDoubleValue(string s, Action<double> property, double? defaultValue = null)
        {
            assign(s, property, defaultValue, t => positive(parseDouble(t), t));
        }

        public static void AssignStringValue(string s, Action<string> property, string defaultValue = null)
        {
            if (!string.IsNullOrWhiteSpace(s))
                property(s.Trim());
            else if (defaultValue != null)
                property(defaultValue);
        }

        /// <summary>
        /// 1, true and yes are true; 0, false and no are false, in any case.
        /// </summary>
        public static void AssignBoolValue(string s, Action<bool> property, bool? defaultValue = null)
        {
            assign(s, property, defaultValue, t =>
            {
                switch (t.ToLowerInvariant())
                {
                    case "1": case "true": case "yes": case "ja": return true;
                    case "0": case "false": case "no": case "nej": return false;
                    default: throw new FormatException(string.Format("'{0}' is not a yes or no value", t));
                }
            });
        }

        public static void AssignDateTime(string s, Action<DateTime> property, DateTime? defaultValue = null)
        {
            assign(s, property, defaultValue, parseDate);
        }

        /// <summary>
        /// A year alone gives the first of January of that year; a date is taken as it is.
        /// </summary>
        public static void AssignYear(string s, Action<DateTime> property, DateTime? defaultValue, string customizedFieldName)
        {
            try
            {
                assign(s, property, defaultValue, t =>
                {
                    int year;
                    if (int.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out year))
                        return new DateTime(year, 1, 1);
                    return parseDate(t);
                });
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new FormatException(string.Format("{0}: '{1}' is not a year", customizedFieldName, s));
            }
            catch (FormatException)
            {
                throw new FormatException(string.Format("{0}: '{1}' is not a year", customizedFieldName, s));
            }
        }

        /// <summary>
        /// The cell names a member of enumType by its number or its name. With handleZeroAsBlank a 0
        /// counts as blank.
        /// </summary>
        public static void AssignEnum(string s, Action<int> property, Type enumType, int? defaultValue, bool handleZeroAsBlank = false)
        {
            if (handleZeroAsBlank && s != null && s.Trim() == "0")
            {
                s = string.Empty;
            }
            assign(s, property, defaultValue, t =>
            {
                object value;
                try
                {
                    value = Enum.Parse(enumType, t, true);
                }
                catch (ArgumentException)
                {
                    throw new FormatException(string.Format("'{0}' is no {1}", t, enumType.Name));
                }
                if (!Enum.IsDefined(enumType, value))
                {
                    throw new FormatException(string.Format("'{0}' is no {1}", t, enumType.Name));
                }
                return Convert.ToInt32(value);
            });
        }

        /// <summary>
        /// Sweden lies between latitudes 54 and 70.
        /// </summary>
        public static bool IsValidLatitude(double latitude)
        {
            return latitude >= 54.0 && latitude <= 70.0;
        }

        private static void assign<T>(string s, Action<T> property, T? defaultValue, Func<string, T> parse) where T : struct
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                if (defaultValue.HasValue)
                    property(defaultValue.Value);
                return;
            }
            property(parse(s.Trim()));
        }

        private static double parseDouble(string s)
        {
            return double.Parse(InputHelper.ReplaceDecimalSeparator(s), NumberStyles.Float, CultureInfo.CurrentCulture);
        }

        private static DateTime parseDate(string s)
        {
            DateTime date;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            throw new FormatException(string.Format("'{0}' is not a date", s));
        }

        private static T positive<T>(T value, string s) where T : IComparable<T>
        {
            if (value.CompareTo(default(T)) < 0)
                throw new FormatException(string.Format("'{0}' is negative", s));
            return value;
        }
    }
}
