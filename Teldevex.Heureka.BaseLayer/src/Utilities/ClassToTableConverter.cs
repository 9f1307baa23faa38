/*
 * Builds a DataTable from a sequence of objects by reflection: one column per public instance
 * property whose getter and setter are both non-virtual, and one row per object. Columns and row
 * values come from the same property list, so they stay in the same order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Utilities;

/// <summary>
/// Converter for classes
/// </summary>
public static class ClassToTableConverter
{
    /// <summary>
    /// Create table
    /// </summary>
    public static DataTable CreateTable<T>(IEnumerable<T> objects) where T : class
    {
        var properties = typeof(T)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(prop => !prop.isVirtual())
            .ToList();

        var dataTable = new DataTable();

        foreach (var property in properties)
        {
            // A DataTable column cannot have a Nullable type, so int? becomes an int column and
            // its null values are stored as DBNull.
            var propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            dataTable.Columns.Add(property.Name, propertyType);
        }

        foreach (var data in objects)
        {
            var values = properties
                .Select(p => p.GetValue(data) ?? DBNull.Value)
                .ToArray();
            dataTable.Rows.Add(values);
        }

        return dataTable;
    }

    private static bool isVirtual(this PropertyInfo property)
    {
        return (property.GetGetMethod()?.IsVirtual ?? false) ||
               (property.GetSetMethod()?.IsVirtual ?? false);
    }
}
