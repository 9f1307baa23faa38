/*
 * Writes one simulation result into report tables and picks the layout from the extract's runtime
 * type. AddToTable fills a shared single-value row and a set of per-period rows. It creates each
 * column on first use and appends matching ColumnMetaData at the same time, so the columns and
 * their metadata grow together. AddToPivotTable puts every value into one row and makes the period
 * part of the column name. Both methods take names, formatting and the short-name switch from the
 * ResultReader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.UserMortality;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

public static class ResultExtractExtensions
{
    /// <summary>
    /// Single and multi-period values use the species in their column name and metadata, while
    /// mortality-class columns ignore it. Metadata is appended only when a column is first created,
    /// so each metadata list must belong to its own table.
    /// </summary>
    [SuppressMessage("ReSharper", "MustUseReturnValue")]
    public static void AddToTable(this ResultExtract resultExtract,
        DataTable singleTable, DataRow singleRow,
        IList<ColumnMetaData> singleMetadata,
        DataTable multiTable, List<(DataRow Row, int index)> multiRows,
        IList<ColumnMetaData> multiMetadata, SpeciesGroupCode? species,
        ResultReader reader)
    {
        // Without display names a column keeps the name GetColumnName gives, which the diagrams
        // and maps read it by.
        bool shortDisplayNames = reader.UseShortDisplayNames || !reader.UseDisplayNames;
        System.Reflection.PropertyInfo prop = resultExtract.ResultProperty.Property;
        string columnName;

        // Properties without NumberOfDecimalsAttribute are formatted with 2 decimals.
        int decimals = prop.GetCustomAttribute<NumberOfDecimalsAttribute>()?.NumberOfDecimals ?? 2;
        switch (resultExtract)
        {
            case SingleResultExtract singleResult:
                {
                    columnName = shortDisplayNames
                        ? reader.GetColumnName(prop, species, singleResult.ResultProperty.TreatmentUnitResultType)
                        : reader.GetColumnDisplayName(prop, species, singleResult.ResultProperty.TreatmentUnitResultType);
                    // The column and its metadata are added only the first time a name appears. A
                    // later extract with the same name reuses the column and overwrites this row's
                    // cell.
                    if (!singleTable.Columns.Contains(columnName))
                    {
                        singleTable.Columns.Add(columnName, typeof(object));
                        singleMetadata.Add(new ColumnMetaData(prop, singleResult.ResultProperty.TreatmentUnitResultType, species));
                    }

                    singleRow[columnName] = reader.FormatValue(singleResult.Value, decimals);
                    break;
                }
            case MultiPeriodResultExtract multiYearResult:
                {
                    // Each multi-period row carries an index into Values, so the two counts must
                    // agree. For example, 4 values need exactly 4 row entries; otherwise an
                    // exception is thrown before any column is touched.
                    if (multiYearResult.Values.Count != multiRows.Count)
                    {
                        throw new ArgumentException("The number of values and rows are not equal",
                            "Error for property " + prop.Name);
                    }

                    columnName = shortDisplayNames
                        ? reader.GetColumnName(prop, species, multiYearResult.ResultProperty.TreatmentUnitResultType)
                        : reader.GetColumnDisplayName(prop, species, multiYearResult.ResultProperty.TreatmentUnitResultType);
                    if (!multiTable.Columns.Contains(columnName))
                    {
                        multiTable.Columns.Add(columnName, typeof(object));
                        multiMetadata.Add(new ColumnMetaData(prop, multiYearResult.ResultProperty.TreatmentUnitResultType, species));
                    }

                    // The value is chosen by the index in the tuple, not by the row's place in the
                    // list, so a row paired with index 2 receives Values[2].
                    foreach ((DataRow row, int valueIndex) in multiRows)
                    {
                        row[columnName] = reader.FormatValue(multiYearResult.Values[valueIndex], decimals);
                    }

                    break;
                }
            case MortalityClassResultExtract mortalityClassResult:
                {
                    // Multiple columns for class-corresponding values
                    foreach ((UserMortalityResultClass category, object categoryValue) in mortalityClassResult.ClassValues)
                    {
                        // Each class gets its own column in the single table. For example, a
                        // property Volume and a category Spruce give "Mortality Volume Spruce".
                        columnName = "Mortality " + prop.Name + " " + category.CategoryName;
                        // A UnitAttribute on the property changes only the metadata description,
                        // never the column name.
                        UnitAttribute? unit = prop.GetCustomAttribute<UnitAttribute>();
                        string tail = unit == null ? string.Empty : " (" + unit.Description + ")";
                        string description = $"{prop.Name} for dead {category.CategoryName} {tail}";
                        if (!singleTable.Columns.Contains(columnName))
                        {
                            singleTable.Columns.Add(new DataColumn(columnName, typeof(object)));
                            singleMetadata.Add(new ColumnMetaData(prop, columnName, description));
                        }

                        singleRow[columnName] = reader.FormatValue(categoryValue, decimals);
                    }

                    break;
                }
            default:
                {
                    // Any other ResultExtract subtype is rejected with its type name.
                    throw new UnreachableException(resultExtract.GetType().Name);
                }
        }
    }

    /// <summary>
    /// Writes one extract into a single pivoted row, where each period gets its own columns instead
    /// of its own row. Columns are created on demand and no metadata is recorded.
    /// </summary>
    public static void AddToPivotTable(this ResultExtract resultExtract, DataTable table, DataRow row,
        ResultReader reader)
    {
        bool shortDisplayNames = reader.UseShortDisplayNames;
        System.Reflection.PropertyInfo prop = resultExtract.ResultProperty.Property;
        string columnName;
        int decimals = prop.GetCustomAttribute<NumberOfDecimalsAttribute>()?.NumberOfDecimals ?? 2;
        switch (resultExtract)
        {
            case SingleResultExtract singleResult:
                {
                    columnName = shortDisplayNames
                        ? reader.GetColumnName(singleResult.ResultProperty)
                        : reader.GetColumnDisplayName(singleResult.ResultProperty);
                    // A result of each period gets a column a period, as the multi-period values do.
                    if (!singleResult.ResultProperty.SingleResult && singleResult.ResultProperty.TreatmentUnitResult != null)
                        columnName += shortDisplayNames ? $" P{resultExtract.Period}" : $" Period {resultExtract.Period}";
                    if (!table.Columns.Contains(columnName))
                    {
                        // This column gets the DataTable default type, string, while the other
                        // branches use object.
                        table.Columns.Add(columnName);
                    }

                    row[columnName] = reader.FormatValueForPivotedTable(singleResult.Value, decimals);
                    break;
                }
            case MultiPeriodResultExtract multiPeriodResult:
                {
                    // The period suffix keeps periods apart. For period 3 the name ends in " P3"
                    // with short names or " Period 3" otherwise, so one property from several
                    // periods fills separate columns of the same row.
                    columnName = shortDisplayNames
                        ? $"{reader.GetColumnName(multiPeriodResult.ResultProperty)} P{resultExtract.Period}"
                        : $"{reader.GetColumnDisplayName(multiPeriodResult.ResultProperty)} Period {resultExtract.Period}";
                    if (!table.Columns.Contains(columnName))
                    {
                        table.Columns.Add(columnName, typeof(object));
                    }

                    row[columnName] = reader.FormatValueForPivotedTable(multiPeriodResult.Values, decimals);
                    break;
                }
            case MortalityClassResultExtract mortalityClassResult:
                {
                    // Multiple columns for class-corresponding values
                    foreach ((UserMortalityResultClass category, object categoryValue) in mortalityClassResult.ClassValues)
                    {
                        // One column is made per mortality class and per period, with the same P
                        // or Period suffix as the multi-period case.
                        columnName = shortDisplayNames
                            ? $"Mortality {prop.Name} {category.CategoryName} P{resultExtract.Period}"
                            : $"Mortality {prop.Name} {category.CategoryName} Period {resultExtract.Period}";
                        if (!table.Columns.Contains(columnName))
                        {
                            table.Columns.Add(new DataColumn(columnName, typeof(object)));
                        }

                        row[columnName] = reader.FormatValueForPivotedTable(categoryValue, decimals);
                    }

                    break;
                }
            default:
                {
                    throw new UnreachableException(resultExtract.GetType().Name);
                }
        }
    }
}
