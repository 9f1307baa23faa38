/*
 * Reads a DataRow cell as T, giving default(T) for a null row or a DBNull cell.
 */
using System;
using System.Data;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class DataRowExtension
    {
        public static T ValueOrDefault<T>(this DataRow row, int columnIndex)
        {
            // Enums are cast by unboxing, so the cell must hold that enum or its underlying type;
            // other types go through Convert.ChangeType.
            return row == null || row.IsNull(columnIndex) ? default(T) : (typeof(T).IsEnum ? (T)row[columnIndex] : (T)Convert.ChangeType(row[columnIndex], typeof(T)));
        }

        public static T ValueOrDefault<T>(this DataRow row, string columnName)
        {
            return row == null || row.IsNull(columnName) ? default(T) : (typeof(T).IsEnum ? (T)row[columnName] : (T)Convert.ChangeType(row[columnName], typeof(T)));
        }
    }
}
