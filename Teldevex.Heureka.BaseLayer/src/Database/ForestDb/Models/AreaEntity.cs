/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class AreaEntity
{
    public Guid AreaGuid { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public string? Description { get; set; }
    public bool HasInventoryYears { get; set; }
    public int ImportSource { get; set; }
    public bool IsRoot { get; set; }
    public Guid? ParentAreaGuid { get; set; }
    public int SamplingType { get; set; }
    public virtual List<TreatmentUnitEntity> TreatmentUnits { get; set; } = [];
    public double? Size { get; set; }
    public virtual AreaEntity? ParentArea { get; set; }
}
