/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Describes one column of an inventory template: its table and column name, position, type, length
/// and decimals, null and default rules, paired description texts, allowed values, and flags for
/// display, editing and removal. InventoryGUID keys it to an inventory.
/// </summary>
public class InventoryTemplateEntity
{
    public Guid InventoryGUID { get; set; }
    /// <summary>
    /// null! only silences the nullable warning, so TableName and ColumnName start as null on a new
    /// object and need values before use.
    /// </summary>
    public string TableName { get; set; } = null!;
    public string ColumnName { get; set; } = null!;
    public int ColumnOrder { get; set; }
    public int DataType { get; set; }
    public int? DataLength { get; set; }
    public int? NumberOfDecimals { get; set; }
    public bool AllowNull { get; set; }
    public string? DefaultValue { get; set; }
    public string? Description { get; set; }
    public string? DescriptionSwe { get; set; }
    public string? DescShort { get; set; }
    public string? DescShortSwe { get; set; }
    public string? ValidValues { get; set; }
    public string? ValidValuesDesc { get; set; }
    public string? ValidValuesDescSwe { get; set; }
    public bool Mandatory { get; set; }
    public bool Visible { get; set; }
    public bool IsEditable { get; set; }
    public bool IsRemovable { get; set; }
    public bool IsSelected { get; set; }
}
