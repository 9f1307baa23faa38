/*
 * Converts OperatorSimple values to and from display symbols, using the private constants as one
 * mapping table shared by both methods, so each symbol maps back to the member that produced it.
 * Anything without a symbol falls back to the enum's own names in either direction.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    public class OperatorSimpleHelper
    {
        private const string Equal = "=";
        private const string NotEqual = "≠";
        private const string GreaterThan = ">";
        private const string GreaterThanOrEqual = "≥";
        private const string LessThan = "<";
        private const string LessThanOrEqual = "≤";
        /// <summary>
        /// The percentage symbols differ from their plain forms by a space and a percent sign, so
        /// "&gt; %" and "&gt;" are separate keys and matching depends on that exact spacing.
        /// </summary>
        private const string GreaterThanPercentage = "> %";
        private const string LessThanPercentage = "< %";
        private const string EqualPercentage = "= %";
        private const string Contains = "⊇";



        public static string ToString(OperatorSimple op)
        {
            switch (op)
            {
                case OperatorSimple.Equal:
                    return Equal;
                case OperatorSimple.NotEqual:
                    return NotEqual;
                case OperatorSimple.GreaterThan:
                    return GreaterThan;
                case OperatorSimple.GreaterThanOrEqual:
                    return GreaterThanOrEqual;
                case OperatorSimple.LessThan:
                    return LessThan;
                case OperatorSimple.LessThanOrEqual:
                    return LessThanOrEqual;
                case OperatorSimple.GreaterThanPercentage:
                    return GreaterThanPercentage;
                case OperatorSimple.LessThanPercentage:
                    return LessThanPercentage;
                case OperatorSimple.EqualPercentage:
                    return EqualPercentage;
                case OperatorSimple.Contains:
                    return Contains;
                default:
                    // Members without a symbol, and undefined numeric values, come back as the
                    // enum's name or number text.
                    return op.ToString();
            }
        }
        public static OperatorSimple FromString(string s)
        {
            // Matching is exact and case-sensitive: "=" matches, but " =" with a leading space
            // falls through to Enum.Parse.
            switch (s)
            {
                case Equal:
                    return OperatorSimple.Equal;
                case NotEqual:
                    return OperatorSimple.NotEqual;
                case GreaterThan:
                    return OperatorSimple.GreaterThan;
                case GreaterThanOrEqual:
                    return OperatorSimple.GreaterThanOrEqual;
                case LessThan:
                    return OperatorSimple.LessThan;
                case LessThanOrEqual:
                    return OperatorSimple.LessThanOrEqual;
                case GreaterThanPercentage:
                    return OperatorSimple.GreaterThanPercentage;
                case LessThanPercentage:
                    return OperatorSimple.LessThanPercentage;
                case EqualPercentage:
                    return OperatorSimple.EqualPercentage;
                case Contains:
                    return OperatorSimple.Contains;
                default:
                    // Accepts member names such as "Contains" or numeric text; a null string
                    // throws ArgumentNullException, and empty or unknown text such as "=>" throws
                    // ArgumentException.
                    return (OperatorSimple)Enum.Parse(typeof(OperatorSimple), s);
            }
        }
    }
}
