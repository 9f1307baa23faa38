/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InventoryEntity
{
    public Guid InventoryGuid { get; set; }
    public virtual StratificationEntity? Stratification { get; set; }
    public virtual List<InventoryStandObjectEntity> InventoryStandObjects { get; set; } = [];
    public virtual List<InventoryTreatmentUnitEntity> InvTreatmentUnits { get; set; } = [];
    public virtual List<InventoryTemplateEntity> InventoryTemplates { get; set; } = [];
}
