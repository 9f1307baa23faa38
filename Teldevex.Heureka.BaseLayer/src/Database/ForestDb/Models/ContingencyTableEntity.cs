/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class ContingencyTableEntity
{
    public Guid TableGuid { get; set; }
    public Guid RowClassGuid { get; set; }
    public Guid ColumnClassGuid { get; set; }
    public double? DefaultCellValue { get; set; }
    public Guid ContingencyTableGuid { get; set; }
    public virtual List<ContingencyTableCellEntity> ContingencyTableCells { get; set; } = [];
    public virtual ContingencyClassEntity? ColumnClass { get; set; }
    public virtual ContingencyClassEntity? RowClass { get; set; }
}
