/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class ResultParameterEntity
{
    public int ControlCategoryNo { get; set; }
    public string? ControlTable { get; set; }
    public string? ParameterValue { get; set; }
    public string? Property { get; set; }
    public Guid SimulationGuid { get; set; }
}
