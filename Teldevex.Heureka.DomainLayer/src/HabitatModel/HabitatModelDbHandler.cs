/*
 * Wraps the project's result database for the habitat model. The constructor builds a ResultDb
 * only when the project has a usable target database. The other methods either pass straight to it
 * or open a short-lived result context for a single query. GetTreatmentUnits keeps a copy of the
 * last conditions it was given, which ToString then prints as an or-of-and expression.
 */
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.HabitatModel;

[Serializable]
public class HabitatModelDbHandler
{
    /// <summary>
    /// Outer entries are joined with or and the conditions inside each entry with and, mirroring
    /// the nested list given to GetTreatmentUnits.
    /// </summary>
    private readonly List<List<ConditionProperty>> _conditionProperties = new();

    public HabitatModelDbHandler(IProject project)
    {
        // With no project, ResultDb stays null, so every method that uses it throws
        // NullReferenceException.
        if (project == null)
        {
            return;
        }

        var resultConfiguration = project.GetItem<ResultConfiguration>();
        // No result configuration, no target database, provider None or an empty connection string
        // all leave ResultDb null.
        if (resultConfiguration == null || resultConfiguration.TargetDb == null ||
            resultConfiguration.TargetDb.Provider == DbProvider.Unknown ||
            resultConfiguration.TargetDb.ConnectionString.Length == 0)
        {
            ResultDb = null;
            return;
        }

        ResultDb = new ResultDb(resultConfiguration.TargetDb, project.ProjectGuid, 120);
    }

    public override string ToString()
    {
        var baseString= base.ToString();
        if (_conditionProperties.Any(list => list.Any()))
        {
            baseString += " Where " + conditionsToString();
        }
        return baseString;
    }

    public ResultDb ResultDb { get; }

    public HashSet<Guid> GetTreatmentUnits(ReportResult optimization, IList<IList<ConditionProperty>> conditionProperties,
        int period)
    {
        // The cast assumes the report's result header reads optimization results; any other reader
        // type throws InvalidCastException.
        var header = (OptimizationReader)optimization.ResultHeader.GetResultReader();
        // Clearing the field and copying each inner list means later changes to the caller's lists
        // do not alter what ToString prints.
        _conditionProperties.Clear();
        if (conditionProperties != null)
        {
            foreach (var conditionPropertyList in conditionProperties)
            {
                _conditionProperties.Add(new List<ConditionProperty>(conditionPropertyList));
            }
        }

        // A null condition set is passed on as an empty array rather than as null.
        return header.GetTreatmentUnitGuidsFromConditions(conditionProperties ?? Array.Empty<IList<ConditionProperty>>(),
            false, period);
    }

    internal void SaveHabitatResult(IList<BaseLayer.Database.ResultDb.Models.HabitatSimulationEntity> habitatSimulations,
        IList<BaseLayer.Database.ResultDb.Models.HabitatSimulationModelEntity> habitatSimulationModels,
        IList<BaseLayer.Database.ResultDb.Models.HabitatSimulationResult> habitatSimulationResults, Guid simulationGuid)
    {
        ResultDb.SaveHabitatResult(habitatSimulations, habitatSimulationModels, habitatSimulationResults, simulationGuid);
    }

    internal void DeleteHabitatData(Guid guid, 
        System.Linq.Expressions.Expression<Func<BaseLayer.Database.ResultDb.Models.HabitatSimulationEntity, Guid>> column = null)
    {
        ResultDb.DeleteHabitatData(guid, column);
    }

    internal void DeleteHabitatData(Guid guid, string[] modelNames)
    {
        ResultDb.DeleteHabitatData(guid, modelNames);
    }

    /// <summary>
    /// Example: [[A, B], [C]] prints as "A and B or C", using each condition's short form; an empty
    /// inner list adds no conditions.
    /// </summary>
    private string conditionsToString()
    {
        var sb = new StringBuilder();
        for (var index = 0; index < _conditionProperties.Count; index++)
        {
            var conditionPropertyList = _conditionProperties[index];
            if (conditionPropertyList.Count == 0)
            {
                continue;
            }

            if (sb.Length > 0)
            {
                sb.Append(" or ");
            }

            for (var i = 0; i < conditionPropertyList.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(" and ");
                }

                sb.Append(conditionPropertyList[i].ToStringShort());
            }
        }

        return sb.ToString();
    }

    public long GetResultGuid(Guid optimizationGuid, Guid treatmentUnitGuid, int period)
    {
        using (var resultDb = ResultDb.DbInfo.CreateResultContext())
        {
            var resultGuid =
                (from optResult in resultDb.OptimizationResults
                 where optResult.OptimizationGuid == optimizationGuid
                 from result in optResult.Simulation.Results
                 where result.Period == period
                       && result.TreatmentUnitGuid == treatmentUnitGuid
                 select (long?)result.ResultGuid).FirstOrDefault();
            // Casting to long? makes FirstOrDefault yield null when no result matches, and -1 is
            // returned in that case.
            return resultGuid ?? -1;
        }
    }

    public int GetMaxPeriod(Guid optimizationGuid)
    {
        using (var resultDb = ResultDb.DbInfo.CreateResultContext())
        {
            // Max over a nullable projection gives null instead of throwing when the optimization
            // has no results, so 0 is returned in that case.
            var resultGuid =
                (from optResult in resultDb.OptimizationResults
                    where optResult.OptimizationGuid == optimizationGuid
                    from result in optResult.Simulation.Results
                    select (int?)result.Period).Max();
            return resultGuid ?? 0;
        }
    }

    internal List<BaseLayer.Database.ResultDb.Models.HabitatSimulationModelEntity> GetHabitatSimulationModels(Guid optimizationGuid)
    {
        using (var resultDb = ResultDb.DbInfo.CreateResultContext())
        {
            // ToList runs the query while the context is still open, so nothing is left to be
            // evaluated after disposal.
            var models =
                (from simulation in resultDb.HabitatSimulations
                where simulation.OptimizationGuid == optimizationGuid
                from model in simulation.HabitatSimulationModels
                select model).ToList();
            return models;
        }
    }
}
