/*
 * Optimization result header with the optimization number, model file and name, and its source
 * simulation. It also holds solver figures (problem type, constraint and variable counts, status,
 * MIP gap, solution time, objective value, NPV) and lists results and treatment unit alternatives.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
  /// <summary>
  /// With implicit numbering LP is 0 and MIP is 1. The int? ProblemType property below shares only
  /// the name and holds a plain number.
  /// </summary>
  public enum ProblemType { LP, MIP };



  public interface IOptimization : IResultHeader
  {
    int OptimizationNo { get; }
    string ModelFileName { get; }
    string ModelName { get; }
    /// <summary>
    /// SimulationNo and Description repeat IResultHeader members with the same signatures, so one
    /// public member of a class satisfies both unless they are implemented explicitly.
    /// </summary>
    int SimulationNo { get; }
    string SimulationDescription { get; }
    string Description { get; }

    DateTime OptimizationDate { get; }

    Simulation Simulation { get;  }
    string ResultTypesString { get; }

    int? ProblemType { get; }
    int? NumberOfConstraints { get; }
    int? NumberOfVariables { get; }
    string OptimizationStatus { get; }
    double? MipGap { get; }
    bool? MipGapRelative { get; }
    int? SolutionTime { get; }
    double? ObjFuncValue { get; }
    double? NPV { get; }
    IList<IOptimizationResult> GetOptimizationResults();
    ICollection<TreatmentUnitAlternative> GetAlternatives();

    bool NativeToProject { get; set; }
  }
}
