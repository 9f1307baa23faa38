/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InventoryEntity
{
    public Guid InventoryGuid { get; set; }
    public string Description { get; set; } = null!;
    public string ModifiedBy { get; set; } = null!;
    public DateTime ModifiedDate { get; set; }
    public Guid? StratificationGUID { get; set; }
    public int StateId { get; set; }
    public string? PlotFileName { get; set; }
    public Guid? InventoryTemplateGUID { get; set; }
    public virtual StratificationEntity? Stratification { get; set; }
    public virtual List<InventoryStandObjectEntity> InventoryStandObjects { get; set; } = [];
    public virtual List<InventoryTreatmentUnitEntity> InvTreatmentUnits { get; set; } = [];
    public virtual List<InventoryTemplateEntity> InventoryTemplates { get; set; } = [];
}
