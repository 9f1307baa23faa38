/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InventoryStandObjectEntity
{
    public Guid InventoryStandObjectGuid { get; set; }
    public Guid InventoryGUID { get; set; }
    public Guid? StandObjectGuid { get; set; }
    public Guid? StratumGuid { get; set; }
    public virtual StandObjectEntity? StandObject { get; set; }
    public virtual StratumStandObjectEntity? StratumStandObject { get; set; }
    public virtual List<InventoryPlotEntity> InventoryPlots { get; set; } = [];
}
