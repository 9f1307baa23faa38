/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class OptimizationEntity
{
    public DateTime? Date { get; set; }
    public string? Description { get; set; }
    public float? MipGap { get; set; }
    public bool? MipGapRelative { get; set; }
    public string? ModelFileName { get; set; }
    public string? ModelName { get; set; }
    public int? NoConstraints { get; set; }
    public int? NoVariables { get; set; }
    public double? NPV { get; set; }
    public double? ObjFuncValue { get; set; }
    public Guid OptimizationGuid { get; set; }
    public int OptimizationNo { get; set; }
    public string? OptimizationStatus { get; set; }
    public int? ProblemType { get; set; }
    public Guid SimulationGuid { get; set; }
    public int? SolutionTime { get; set; }
}
