/*
 * Reads a typed value from a DataRow cell by index or by name. A null row or a DBNull cell gives
 * default(T).
 */
using System;
using System.Data;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="DataRow"/>
    /// </summary>
    public static class DataRowExtension
    {

        /// <summary>
        /// Get a value from a row, returning default if cell contains null
        /// </summary>
        public static T? ValueOrDefault<T>(this DataRow row, int columnIndex)
        {
            if (row is null || row.IsNull(columnIndex))
            {
                return default;
            }
            // Convert.ChangeType cannot produce enum types, so enums are unboxed directly and the
            // cell must hold the enum or its underlying type. Other types are converted, for
            // example a decimal cell read as double.
            return typeof(T).IsEnum
                    ? (T?)row[columnIndex]
                    : (T?)Convert.ChangeType(row[columnIndex], typeof(T));
        }

        /// <summary>
        /// Get a value from a row, returning default if cell contains null
        /// </summary>
        public static T? ValueOrDefault<T>(this DataRow row, string columnName)
        {
            if (row is null || row.IsNull(columnName))
            {
                return default;
            }
            return typeof(T).IsEnum
                    ? (T?)row[columnName]
                    : (T?)Convert.ChangeType(row[columnName], typeof(T));
        }
    }
}
