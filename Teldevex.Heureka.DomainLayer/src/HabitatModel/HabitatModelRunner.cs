/*
 * Runs the habitat models of a ModelWorkData (new, written from the habitat model dialog's run,
 * ModelWorkData, HabitatModel.RunModel and HabitatModelDbHandler): for each optimization, its
 * analysis area's stand polygons become the model's feature set; for each model and period the
 * stands that meet the model's score and interior-edge conditions in that period are read from
 * the optimization, the model is run, and each stand's mean habitat value is stored against the
 * optimization's result row. Earlier results of the same models for the optimization are
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS;
using Teldevex.Heureka.DomainLayer.HabitatModel.Models;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class HabitatModelRunner : ILongRunningOperation
    {
        private const string TreatmentUnitGuidColumnName = "TreatmentUnitGuid";
        private const string HabScoreColumnName = "HabScore";
        private readonly ModelWorkData _workData;
        private readonly bool _speedOverAccuracy;

        public HabitatModelRunner(ModelWorkData workData, bool speedOverAccuracy)
        {
            _workData = workData;
            _speedOverAccuracy = speedOverAccuracy;
        }

        public int NumberOfBigSteps => _workData.OptimizationList.Count * _workData.ModelsList.Count * _workData.PeriodList.Count;

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        public void DoWork()
        {
            var dbHandler = new HabitatModelDbHandler(_workData.Project);
            foreach (ReportResult optimizationResult in _workData.OptimizationList)
            {
                var optimization = (IOptimization)optimizationResult.ResultHeader;
                IFeatureSet stands = standFeatureSet(optimization.Simulation.AnalysisArea);
                var habitatSimulation = new HabitatSimulationEntity { HabitatSimulationGuid = Guid.NewGuid(), OptimizationGuid = optimization.Guid, Date = DateTime.Now };
                var simulationModels = new List<HabitatSimulationModelEntity>();
                var results = new List<HabitatSimulationResult>();
                foreach (HabitatModel2.Models.HabitatModel model in _workData.ModelsList.Cast<HabitatModel2.Models.HabitatModel>())
                {
                    var simulationModel = new HabitatSimulationModelEntity
                    {
                        HabitatSimulationModelGuid = Guid.NewGuid(),
                        HabitatSimulationGuid = habitatSimulation.HabitatSimulationGuid,
                        HabitatModelName = model.Name,
                        HabitatModelDisplayName = model.DisplayName,
                        HabitatModelDescription = model.Description
                    };
                    simulationModels.Add(simulationModel);
                    model.ForestDataFeatureSet = stands;
                    foreach (int period in _workData.PeriodList)
                    {
                        StatusChanged?.Invoke(this, new StatusEventArgs(model.Name + ", " + optimization.Description + ", " + period));
                        model.TreatmentUnitsHabScore1 = treatmentUnits(dbHandler, optimizationResult, model.ConditionPropertiesHabitatScore1, period);
                        model.TreatmentUnitsHabScore05 = treatmentUnits(dbHandler, optimizationResult, model.ConditionPropertiesHabitatScore05, period);
                        model.TreatmentUnitsInteriorEdge = treatmentUnits(dbHandler, optimizationResult, model.ConditionPropertiesInteriorEdge, period);
                        model.RunModel(_speedOverAccuracy, false);
                        foreach (IFeature stand in stands.Features)
                        {
                            results.Add(new HabitatSimulationResult
                            {
                                HabitatSimulationModelGuid = simulationModel.HabitatSimulationModelGuid,
                                ResultGuid = dbHandler.GetResultGuid(optimization.Guid, (Guid)stand.DataRow[TreatmentUnitGuidColumnName], period),
                                MeanHVk = Convert.ToDouble(stand.DataRow[HabScoreColumnName])
                            });
                        }
                        var cancel = new CancelEventArgs();
                        WorkChanged?.Invoke(this, cancel);
                        if (cancel.Cancel)
                            return;
                    }
                }
                dbHandler.DeleteHabitatData(optimization.Guid, simulationModels.Select(m => m.HabitatModelName).ToArray());
                dbHandler.SaveHabitatResult(new[] { habitatSimulation }, simulationModels, results, optimization.Simulation.Guid);
            }
        }

        /// <summary>
        /// The stand polygons of the analysis area, each with its treatment unit guid and a
        /// habitat score column for the model to fill.
        /// </summary>
        private static IFeatureSet standFeatureSet(AnalysisArea analysisArea)
        {
            var featureSet = new FeatureSet();
            featureSet.DataTable.Columns.Add(new DataColumn(TreatmentUnitGuidColumnName, typeof(Guid)));
            featureSet.DataTable.Columns.Add(new DataColumn(HabScoreColumnName, typeof(double)));
            var forestManager = new ForestManager(analysisArea.ForestDb);
            foreach (Guid treatmentUnitGuid in analysisArea.SelectedTreatmentUnitGuids)
            {
                TreatmentUnitPolygon polygon = forestManager.GetPolygon(treatmentUnitGuid);
                if (polygon == null)
                    continue;
                IFeature feature = featureSet.AddFeature(polygon.Polygon.Geometry);
                feature.DataRow[TreatmentUnitGuidColumnName] = treatmentUnitGuid;
                feature.DataRow[HabScoreColumnName] = 0d;
            }
            return featureSet;
        }

        /// <summary>
        /// A table of the guids of the stands that meet the conditions in the period, the form the
        /// model reads its stands from. A model without conditions for a score has no stands
        /// with that score (the optimization's reader would keep every stand for no condition).
        /// </summary>
        private static DataTable treatmentUnits(HabitatModelDbHandler dbHandler, ReportResult optimization, List<List<ConditionProperty>> conditionProperties, int period)
        {
            var table = new DataTable();
            table.Columns.Add(TreatmentUnitGuidColumnName, typeof(Guid));
            if (conditionProperties.All(c => c.Count == 0))
                return table;
            foreach (Guid guid in dbHandler.GetTreatmentUnits(optimization, conditionProperties.Cast<IList<ConditionProperty>>().ToList(), period))
                table.Rows.Add(guid);
            return table;
        }
    }
}
