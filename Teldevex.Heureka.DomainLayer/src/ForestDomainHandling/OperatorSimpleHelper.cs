/*
 * Converts OperatorSimple values to the symbols shown to users and parses those symbols back,
 * falling back to the enum member name in both directions, so a value survives a round trip.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    public class OperatorSimpleHelper
    {
        /// <summary>
        /// Each symbol is a case label in FromString, so all must stay distinct; the percentage
        /// forms contain a space and must match exactly, e.g. "&gt; %" maps back but "&gt;%" falls
        /// through to Enum.Parse and throws.
        /// </summary>
        private const string Equal = "=";
        private const string NotEqual = "≠";
        private const string GreaterThan = ">";
        private const string GreaterThanOrEqual = "≥";
        private const string LessThan = "<";
        private const string LessThanOrEqual = "≤";
        private const string GreaterThanPercentage = "> %";
        private const string LessThanPercentage = "< %";
        private const string EqualPercentage = "= %";
        private const string Contains = "⊇";

        public static string ToString(OperatorSimple op)
        {
            switch (op)
            {
                case OperatorSimple.Equal: return Equal;
                case OperatorSimple.NotEqual: return NotEqual;
                case OperatorSimple.GreaterThan: return GreaterThan;
                case OperatorSimple.GreaterThanOrEqual: return GreaterThanOrEqual;
                case OperatorSimple.LessThan: return LessThan;
                case OperatorSimple.LessThanOrEqual: return LessThanOrEqual;
                case OperatorSimple.GreaterThanPercentage: return GreaterThanPercentage;
                case OperatorSimple.LessThanPercentage: return LessThanPercentage;
                case OperatorSimple.EqualPercentage: return EqualPercentage;
                case OperatorSimple.Contains: return Contains;
                // Values without a symbol fall back to their enum name, or to their number when no
                // member has that value, and FromString's Enum.Parse turns either form back into
                // the same value.
                default: return op.ToString();
            }
        }

        public static OperatorSimple FromString(string s)
        {
            switch (s)
            {
                case Equal: return OperatorSimple.Equal;
                case NotEqual: return OperatorSimple.NotEqual;
                case GreaterThan: return OperatorSimple.GreaterThan;
                case GreaterThanOrEqual: return OperatorSimple.GreaterThanOrEqual;
                case LessThan: return OperatorSimple.LessThan;
                case LessThanOrEqual: return OperatorSimple.LessThanOrEqual;
                case GreaterThanPercentage: return OperatorSimple.GreaterThanPercentage;
                case LessThanPercentage: return OperatorSimple.LessThanPercentage;
                case EqualPercentage: return OperatorSimple.EqualPercentage;
                case Contains: return OperatorSimple.Contains;
                // Any other text is parsed as an enum name, case-sensitively; unknown text throws
                // ArgumentException, and null matches no case and makes Enum.Parse throw
                // ArgumentNullException.
                default: return (OperatorSimple)Enum.Parse(typeof(OperatorSimple), s);
            }
        }
    }
}
