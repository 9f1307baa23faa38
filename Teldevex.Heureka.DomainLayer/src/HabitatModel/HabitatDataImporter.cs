/*
 * Imports habitat values worked out outside the program into the result database (new, written
 * from ImportHabitatDataCommand, the habitat result tables it fills and the exceptions beside it).
 * Each import item is a dBase table (.dbf) of an optimization's stands, a row per stand and
 * period: OPTGUID (the optimization's guid), TUGUID (the stand's treatment unit guid), PERIOD, and
 * one numeric field per species (habitat model) holding the stand's mean habitat value in the
 * period. A file becomes a habitat simulation of its optimization, replacing earlier values of the
 * same species; a species none of whose stands and periods has a result in the optimization's
 * simulation is not imported and is listed in SpeciesNotFound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NetTopologySuite.IO.Esri.Dbf;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class HabitatDataImporter : ILongRunningOperation
    {
        private static readonly string[] KeyFields = { "OPTGUID", "TUGUID", "PERIOD" };
        private readonly DBInfo _projDb;
        private readonly SimulationManager _simulationManager;

        /// <summary>
        /// Habitat values are kept per optimization, whichever result type the import was opened on.
        /// </summary>
        public HabitatDataImporter(ResultType resultType, DBInfo projDb, SimulationManager simulationManager)
        {
            _projDb = projDb;
            _simulationManager = simulationManager;
        }

        /// <summary>
        /// The files to import.
        /// </summary>
        public IList<string> ImportItems { get; set; } = new List<string>();

        public List<string> SpeciesNotFound { get; } = new List<string>();

        public int NumberOfBigSteps => ImportItems.Count;

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        public void DoWork()
        {
            foreach (string file in ImportItems)
            {
                StatusChanged?.Invoke(this, new StatusEventArgs(file));
                List<NetTopologySuite.Features.IAttributesTable> rows;
                List<string> species;
                using (var reader = new DbfReader(file))
                {
                    species = reader.Fields.Select(f => f.Name).Where(name => !KeyFields.Contains(name, StringComparer.OrdinalIgnoreCase)).ToList();
                    rows = reader.ToList();
                }
                if (rows.Count == 0 || species.Count == 0)
                    throw new DataImportIncompleteException();
                var optimizationGuid = new Guid(rows[0]["OPTGUID"].ToString().Trim());
                if (_simulationManager.GetOptimizations().All(o => o.Guid != optimizationGuid))
                    throw new NoOptimizationsFoundException();
                Guid simulationGuid;
                Dictionary<(Guid, int), long> resultGuids;
                using (var context = _projDb.CreateResultContext())
                {
                    simulationGuid = context.Optimizations.Where(o => o.OptimizationGuid == optimizationGuid).Select(o => o.SimulationGuid).Single();
                    resultGuids = context.Results.Where(r => r.SimulationGuid == simulationGuid)
                        .Select(r => new { r.TreatmentUnitGuid, r.Period, r.ResultGuid }).ToList()
                        .GroupBy(r => (r.TreatmentUnitGuid, r.Period)).ToDictionary(g => g.Key, g => g.First().ResultGuid);
                }
                if (resultGuids.Count == 0)
                    throw new NoSimulationsFoundException();

                var habitatSimulation = new HabitatSimulationEntity { HabitatSimulationGuid = Guid.NewGuid(), OptimizationGuid = optimizationGuid, Date = DateTime.Now };
                var simulationModels = new List<HabitatSimulationModelEntity>();
                var results = new List<HabitatSimulationResult>();
                foreach (string name in species)
                {
                    var simulationModel = new HabitatSimulationModelEntity
                    {
                        HabitatSimulationModelGuid = Guid.NewGuid(), HabitatSimulationGuid = habitatSimulation.HabitatSimulationGuid,
                        HabitatModelName = name, HabitatModelDisplayName = name, HabitatModelDescription = name
                    };
                    var modelResults = rows.Where(row => row[name] != null && resultGuids.ContainsKey((new Guid(row["TUGUID"].ToString().Trim()), Convert.ToInt32(row["PERIOD"]))))
                        .Select(row => new HabitatSimulationResult
                        {
                            HabitatSimulationModelGuid = simulationModel.HabitatSimulationModelGuid,
                            ResultGuid = resultGuids[(new Guid(row["TUGUID"].ToString().Trim()), Convert.ToInt32(row["PERIOD"]))],
                            MeanHVk = Convert.ToDouble(row[name])
                        }).ToList();
                    if (modelResults.Count == 0)
                    {
                        SpeciesNotFound.Add(name);
                        continue;
                    }
                    simulationModels.Add(simulationModel);
                    results.AddRange(modelResults);
                }
                if (simulationModels.Count > 0)
                {
                    _simulationManager.ResultDb.DeleteHabitatData(optimizationGuid, simulationModels.Select(m => m.HabitatModelName).ToArray());
                    _simulationManager.ResultDb.SaveHabitatResult(new[] { habitatSimulation }, simulationModels, results, simulationGuid);
                }
                var cancel = new CancelEventArgs();
                WorkChanged?.Invoke(this, cancel);
                if (cancel.Cancel)
                    return;
            }
        }
    }
}
