/*
 * Small numeric helpers shared by the models: clamping, linear interpolation between two values
 * or two periods of an array, a curve through three period values, combined probabilities of
 * independent events, the decimals of a number and factors between units of measure.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.HeurekaMath
{
    public static class HMath
    {
        /// <summary>
        /// The value limited to [min, max]; e.g. MinMax(0, 1.4, 1) gives 1.
        /// </summary>
        public static T MinMax<T>(T min, T value, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                return min;
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }

        /// <summary>
        /// The smaller of two optional values; a missing value is passed over, so only two missing
        /// values give null.
        /// </summary>
        public static T? Min<T>(T? a, T? b) where T : struct, IComparable<T>
        {
            if (!a.HasValue)
                return b;
            if (!b.HasValue)
                return a;
            return a.Value.CompareTo(b.Value) <= 0 ? a : b;
        }

        /// <summary>
        /// The larger of two optional values; a missing value is passed over.
        /// </summary>
        public static T? Max<T>(T? a, T? b) where T : struct, IComparable<T>
        {
            if (!a.HasValue)
                return b;
            if (!b.HasValue)
                return a;
            return a.Value.CompareTo(b.Value) >= 0 ? a : b;
        }

        /// <summary>
        /// The value at the share xDiff of the way from y1 to y2 (0 gives y1, 1 gives y2). With
        /// withinBounds the share is first limited to [0, 1], so the result stays between y1 and y2.
        /// </summary>
        public static double InterpolateLinear(double y1, double y2, double xDiff, bool withinBounds)
        {
            if (withinBounds)
                xDiff = MinMax(0.0, xDiff, 1.0);
            return y1 + (y2 - y1) * xDiff;
        }

        /// <summary>
        /// The value at x on the line from y1 at 0 to y2 at xLength; e.g. 0 and 500 stems over a
        /// 5-year period give 300 stems after 3 years.
        /// </summary>
        public static float InterpolateLinear(float y1, float y2, double xLength, double x)
        {
            return (float)(y1 + (y2 - y1) * (x / xLength));
        }

        /// <summary>
        /// The value at the share factor of the way from values[indexBefore] to values[indexAfter].
        /// </summary>
        public static float InterpolateLinear(IList<float> values, int indexBefore, int indexAfter, float factor)
        {
            return values[indexBefore] + (values[indexAfter] - values[indexBefore]) * factor;
        }

        /// <summary>
        /// The value x years into the span of xLength years from values[indexBefore] to
        /// values[indexAfter]; e.g. a period of 5 years cut to 3 keeps three fifths of its change.
        /// </summary>
        public static float InterpolateLinear(IList<float> values, int indexBefore, int indexAfter, double xLength, double x)
        {
            return InterpolateLinear(values[indexBefore], values[indexAfter], xLength, x);
        }

        /// <summary>
        /// The value dev years into the span of size years from oldValue to newValue, on the
        /// straight line between them; with linearInAge the value is an age, which grows by the
        /// years alone (45 becomes 47 two years on).
        /// </summary>
        public static double InterpolateLinear(double oldValue, double newValue, double size, double dev, bool linearInAge)
        {
            if (linearInAge)
                return oldValue + dev;
            return oldValue + (newValue - oldValue) * dev / size;
        }

        /// <summary>
        /// Three values a period apart, yStart, yMiddle and yEnd, give a curve (the parabola through
        /// them); the result is its value x years after yStart, where the period is periodLength
        /// years. yStart and yEnd bound the result, so the curve never overshoots them.
        /// </summary>
        public static float InterpolateNonLinearWithinBounds(float yStart, float yMiddle, float yEnd, float periodLength, float x)
        {
            double t = x / periodLength;
            double y = yStart * (t - 1) * (t - 2) / 2 + yMiddle * t * (2 - t) + yEnd * t * (t - 1) / 2;
            return (float)MinMax(Math.Min(yStart, yEnd), y, Math.Max(yStart, yEnd));
        }

        /// <summary>
        /// Probability that at least one of several independent events happens: 1 - (1 - p1)(1 - p2)...
        /// </summary>
        public static double CombinedProbability(params double[] probabilities)
        {
            double none = 1.0;
            foreach (var p in probabilities)
                none *= 1.0 - p;
            return 1.0 - none;
        }

        public static double CombinedProbability(params float[] probabilities)
        {
            return CombinedProbability(Array.ConvertAll(probabilities, p => (double)p));
        }

        /// <summary>
        /// Number of decimals the value needs; e.g. 2.50 gives 1 and 3 gives 0.
        /// </summary>
        public static int Decimals(decimal value)
        {
            // Dividing by 1.000... drops the trailing zeros from the scale.
            value /= 1.000000000000000000000000000000000m;
            return (decimal.GetBits(value)[3] >> 16) & 0xFF;
        }

        /// <summary>
        /// Size of one unit in the base unit of its kind (metre, square metre, per hectare, year).
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, double>> _units = new Dictionary<string, KeyValuePair<string, double>>(StringComparer.OrdinalIgnoreCase)
        {
            { "mm", new KeyValuePair<string, double>("length", 0.001) },
            { "cm", new KeyValuePair<string, double>("length", 0.01) },
            { "dm", new KeyValuePair<string, double>("length", 0.1) },
            { "m", new KeyValuePair<string, double>("length", 1) },
            { "km", new KeyValuePair<string, double>("length", 1000) },
            { "m2", new KeyValuePair<string, double>("area", 1) },
            { "ha", new KeyValuePair<string, double>("area", 10000) },
            { "km2", new KeyValuePair<string, double>("area", 1000000) },
        };

        /// <summary>
        /// Factor that turns a value in fromUnit into toUnit; e.g. "cm" to "m" gives 0.01. Equal units
        /// give 1; units of different kinds, or unknown ones, cannot be converted.
        /// </summary>
        public static double UnitConvertFactor(string fromUnit, string toUnit)
        {
            if (string.Equals(fromUnit, toUnit, StringComparison.OrdinalIgnoreCase))
                return 1.0;
            if (_units.TryGetValue(fromUnit, out var from) && _units.TryGetValue(toUnit, out var to) && from.Key == to.Key)
                return from.Value / to.Value;
            throw new ArgumentException($"Cannot convert from '{fromUnit}' to '{toUnit}'");
        }
    }
}
