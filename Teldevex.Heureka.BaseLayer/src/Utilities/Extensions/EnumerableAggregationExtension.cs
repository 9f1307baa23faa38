/*
 * Multiplies sequences of double, float or int values, either directly or through a selector that
 * first projects each element, and adds an eager ForEach over any sequence. Each product starts at
 * 1 and multiplies the elements in enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
    /// <summary>
    /// General extensions methods for collections
    /// </summary>
    public static class EnumerableAggregationExtension
    {
        // https://learn.microsoft.com/en-us/dotnet/standard/linq/how-to-compute-the-product-of-numeric-values

        /// <summary>
        /// Take all values and calculate the product
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static double Product<TSource>(this IEnumerable<TSource> source,
                                              Func<TSource, double> selector) =>
            source.Select(selector).Product();

        /// <summary>
        /// Take all values and calculate the product
        /// </summary>
        /// <param name="source"></param>
        public static double Product(this IEnumerable<double> source)
        {
            // A null source is rejected here. The selector overloads never reach this check with
            // null, because Select already throws for a null source.
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Starting at 1 makes an empty sequence return 1. A single zero gives 0, and NaN or
            // infinity propagate as usual for doubles. For example, {2, 0.5, 3} gives 3.
            double resultAccumulator = 1;

            foreach (double element in source)
                resultAccumulator = resultAccumulator * element;

            return resultAccumulator;
        }



        /// <summary>
        /// Take all values and calculate the product
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static double Product<TSource>(this IEnumerable<TSource> source,
                                              Func<TSource, float> selector) =>
            source.Select(selector).Product();

        /// <summary>
        /// Take all values and calculate the product
        /// </summary>
        /// <param name="source"></param>
        public static double Product(this IEnumerable<float> source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Each float is widened to double before multiplying, so the running product keeps
            // double precision instead of rounding to float at every step.
            double resultAccumulator = 1;

            foreach (float element in source)
                resultAccumulator = resultAccumulator * element;

            return resultAccumulator;
        }



        /// <summary>
        /// Take all values and calculate the product
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static int Product<TSource>(this IEnumerable<TSource> source,
                                           Func<TSource, int> selector) =>
            source.Select(selector).Product();


        /// <summary>
        /// Take all values and calculate the product
        /// </summary>
        /// <param name="source"></param>
        public static int Product(this IEnumerable<int> source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // The accumulator is an int, so in an unchecked context a large product wraps without
            // error. For example, {65536, 65536} gives 0, while {2, 3, 4} gives 24.
            int resultAccumulator = 1;

            foreach (int element in source)
                resultAccumulator = resultAccumulator * element;

            return resultAccumulator;
        }

        /// <summary>
        /// Iterate over all the values in sequence and do the action on them
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sequence"></param>
        /// <param name="action"></param>
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            // Runs the action immediately on every element in order, unlike a deferred LINQ
            // operator. An exception from the action stops the loop at that element.
            foreach (var item in sequence)
            {
                action(item);
            }
        }
    }
}
