/*
 * Multiplies the elements of a sequence, or values projected from it, starting from 1, so an empty
 * sequence gives 1. ForEach runs an action on each element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class EnumerableAggregationExtension
    {
        /// <summary>
        /// For a null source, Select throws ArgumentNullException before the inner check is
        /// reached.
        /// </summary>
        public static double Product<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
        {
            return Product(source.Select(selector));
        }
        
        public static double Product(this IEnumerable<double> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            double product = 1;
            foreach (var v in source)
            {
                product *= v;
            }

            return product;
        }

        public static double Product<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
        {
            return Product(source.Select(selector));
        }

        /// <summary>
        /// Float values are multiplied into a double, so the result keeps double precision and
        /// range.
        /// </summary>
        public static double Product(this IEnumerable<float> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            double product = 1;
            foreach (var v in source)
            {
                product *= v;
            }

            return product;
        }

        public static int Product<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector)
        {
            return Product(source.Select(selector));
        }

        /// <summary>
        /// In the default unchecked context, a product beyond the Int32 range wraps around: 65536 *
        /// 65536 gives 0.
        /// </summary>
        public static int Product(this IEnumerable<int> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            int product = 1;
            foreach (var v in source)
            {
                product *= v;
            }

            return product;
        }

        /// <summary>
        /// Runs at once, unlike deferred LINQ operators, and enumerates the sequence a single time.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> sequance, Action<T> action)
        {
            foreach (var item in sequance)
                action(item);
        }

    }
}
