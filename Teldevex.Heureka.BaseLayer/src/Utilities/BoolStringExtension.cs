namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Some usefull extensions
    /// </summary>
    public static class BoolStringExtension
    {
        /// <summary>
        /// Converts a bool to a "Yes" or "No" string.
        /// </summary>
        /// <param name="b">bool value</param>
        /// <returns>Yes or No can be returned</returns>
        public static string ToYesNoString(this bool b)
        {
            return b ? "Yes" : "No";
        }
    }
}
