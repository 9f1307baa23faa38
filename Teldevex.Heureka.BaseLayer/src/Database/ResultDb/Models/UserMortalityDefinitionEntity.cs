/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class UserMortalityDefinitionEntity
{
    public int DefIndex { get; set; }
    public double? MaxDiameter { get; set; }
    public double? MinDiameter { get; set; }
    public int RowNo { get; set; }
    public Guid SimulationGuid { get; set; }
    public bool UseSpeciesGroups { get; set; }
}
