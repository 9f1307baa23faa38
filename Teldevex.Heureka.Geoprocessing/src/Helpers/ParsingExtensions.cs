/*
 * Parses text as a double under the invariant culture after turning commas into dots, so "1,5"
 * gives 1.5; text that fails to parse yields 0, not null.
 */
using System;
using System.Linq;
using System.Globalization;

namespace Teldevex.Heureka.Geoprocessing.Helpers
{
    public static class ParsingExtensions
    {
        public static double? ConvertToDouble(this string text)
        {
            double result;
            try
            {
                double.TryParse(text.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            return result;
        }
    }
}
