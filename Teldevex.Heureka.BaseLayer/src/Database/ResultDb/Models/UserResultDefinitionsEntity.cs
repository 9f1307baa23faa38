/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class UserResultDefinitionsEntity
{
    public int DefinitionId { get; set; }
    public string? Description { get; set; }
    public Guid SimulationGuid { get; set; }
}
