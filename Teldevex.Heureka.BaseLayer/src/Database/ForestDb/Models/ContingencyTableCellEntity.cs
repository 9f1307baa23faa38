/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class ContingencyTableCellEntity
{
    public Guid CellGuid { get; set; }
    public Guid TableGuid { get; set; }
    public int RowNo { get; set; }
    public int ColumnNo { get; set; }
    public double? Value { get; set; }
    public Guid? StratumGuid { get; set; }
}
