/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InventoryTreatmentUnitEntity
{
    public Guid InventoryTreatmentUnitGuid { get; set; }
    public float? PlotRadiusTree { get; set; }
    public Guid InventoryStandObjectGuid { get; set; }
    public virtual InventoryStandObjectEntity? InvStandObject { get; set; }
    public virtual List<InvCorrectionFactorEntity> InvCorrectionFactors { get; set; } = [];
    public virtual List<InvReferenceUnitEntity> InvReferenceUnits { get; set; } = [];
}
