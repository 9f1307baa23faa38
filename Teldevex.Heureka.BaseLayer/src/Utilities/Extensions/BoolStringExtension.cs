/*
 * Formats a boolean as the fixed English words Yes or No.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
    public static class BoolStringExtension
    {
        public static string ToYesNoString(this bool b)
        {
            return b ? "Yes" : "No";
        }
    }
}
