/*
 * Generates predefined treatment programs for the selected treatment units of an analysis area and
 * saves them into a simulation. GenerateTreatmentPrograms, also reached through DoWork, gathers
 * the unit infos from every area, loads the units and hands them to a batch helper twenty at a
 * time. Each batch is filled with data and run through the generator one unit at a time,
 * optionally logged to file, stripped of results and partially saved. Cancellation is polled after
 * every unit through the ProgressChanged event, and a cancel stops all further batches and skips
 * the final save. Progress and failures are written to an output window pane.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// The generator and logger are rebuilt on each GenerateTreatmentPrograms call, so one instance
    /// can run more than once.
    /// </summary>
    public class PredefinedTreatmentProgramManager : ILongRunningOperation, IBackgroundOperation
    {
        private readonly IProject _project;
        private readonly Simulation _simulation;
        private readonly AnalysisArea _analysisArea;
        // Stands are loaded and given their PlanningHorizon with 20 periods.
        private const int _maxPeriods = 20;
        private readonly OutputWindowPane _pane;
        private PredefinedTreatmentProgramGenerator _programGenerator;
        private readonly IList<int> _logPeriods;
        private readonly ISet<SpeciesGroupCode> _logSpecies;
        private readonly bool _logToFile;
        private TreatmentUnitLogger _treatmentUnitLogger;
        /// <summary>
        /// Set just before each unit is generated, so the failure message can name the unit being
        /// processed; it keeps its value across batches and runs.
        /// </summary>
        private string _lastTreatmentUnitDescription;

        public PredefinedTreatmentProgramManager(IProject project, AnalysisArea analysisArea, Simulation simulation, IList<int> logPeriods, ISet<SpeciesGroupCode> logSpecies)
        {
            if (project == null) throw new ArgumentNullException("project");
            if (simulation == null) throw new ArgumentNullException("simulation");
            if (analysisArea == null) throw new ArgumentNullException("analysisArea");

            // The pane is fetched once here; each run clears and reuses it.
            _pane = OutputWindow.Instance.GetPane("Treatment Program Generation");

            _simulation = simulation;
            _analysisArea = analysisArea;
            _project = project;
            _logPeriods = logPeriods;
            _logSpecies = logSpecies;
            // Any requested log period turns file logging on, and an empty list turns it off;
            // logSpecies is only used when logging.
            _logToFile = _logPeriods.Count > 0;
        }

        public void GenerateTreatmentPrograms()
        {
            try
            {
                _pane.Clear();
                _pane.Activate();
                _pane.OutputString($"Starting treatment program generation at {DateTime.Now.ToShortTimeString()}");

                _treatmentUnitLogger = new TreatmentUnitLogger();

                // The generator is built with the analysis area's MaxPeriods.
                _programGenerator = new PredefinedTreatmentProgramGenerator(_analysisArea.MaxPeriods, _simulation.ResultTypes, _analysisArea.ForestDb);


                List<TreatmentUnitInfo> treatmentUnitInfos = new List<TreatmentUnitInfo>();

                foreach (Area area in _analysisArea.Areas)
                {
                    treatmentUnitInfos.AddRange(area.SelectedTreatmentUnitInfos);
                }

                ForestManager mng = _analysisArea.GetForestManager();
                
                // Units are loaded here but their data is filled only later, batch by batch, in
                // the helper.
                List<TreatmentUnit> treatmentUnits = mng.GetTreatmentUnits(treatmentUnitInfos, _maxPeriods);

                StormConfigurationHandler.ClearCache();

                // Ensure that TreatmentUnits are not removed or reloaded as a result of using another Area
                treatmentUnits.ForEach( tu => tu.OwningArea.UnloadTreatmentUnits());
                ControlCategory doTrees = ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory);
                ControlCategory trialPlots = ControlCategory.GetDefault(_project, ControlCategoryType.DomainSettingsCategory);

                // With 45 units the batches start at 0, 20 and 40, and the last one holds units 40
                // to 44. Because i is always below Count, each batch gets at least one unit. With
                // no units the loop is skipped and the simulation is still saved.
                for (int i = 0; i < treatmentUnits.Count; i += 20)
                {
                    // A false result means the user cancelled; returning here skips the Save and
                    // the completion message.
                    if (!generateTreatmentProgramsForSubsetOfTreatmentUnits(treatmentUnits, i, 20, mng, doTrees, trialPlots))
                        return;
                }

                _simulation.Save();
                _pane.OutputString($"Treatment program generation completed at {DateTime.Now.ToShortTimeString()}");
            }
            catch (Exception ex)
            {
                // The fallback text covers a failure before any unit with trial series was
                // reached.
                string txt = string.IsNullOrEmpty(_lastTreatmentUnitDescription) ? "<not available>" : _lastTreatmentUnitDescription;
                _pane.OutputString($"Treatment program generation failed at {DateTime.Now.ToShortTimeString()}. Current treatment unit: {txt}. Reason: {ex.Message}");
                // Rethrowing with a bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        private bool generateTreatmentProgramsForSubsetOfTreatmentUnits(IList<TreatmentUnit> treatmentUnits, int nextTreatmentUnit,
                                                                       int noOfTreatmentUnitsAtATime, ForestManager forestManager, 
                                                                       ControlCategory doTrees, ControlCategory trialPlots)
        {
            //Take out the next treatmenttUnit to generate for   
            List<TreatmentUnit> treatmentUnitsToGenerateFor = new List<TreatmentUnit>();

            for (int tuIx = nextTreatmentUnit; (tuIx < treatmentUnits.Count && tuIx < nextTreatmentUnit + noOfTreatmentUnitsAtATime); tuIx++)
            {
                treatmentUnitsToGenerateFor.Add(treatmentUnits[tuIx]);
                // Clearing the slot drops the master list's reference so a finished batch can be
                // collected; the master list cannot be read at these indices afterwards.
                treatmentUnits[tuIx] = null; // release it from the larger set of treatment Units
            }
            // Captured before generation for the progress message; First and Last cannot fail
            // because the caller guarantees a non-empty batch.
            var first = treatmentUnitsToGenerateFor.First();
            var last = treatmentUnitsToGenerateFor.Last();

            //Fill up the subset
            forestManager.FillTreatmentUnits(treatmentUnitsToGenerateFor);
            forestManager.FillTrialSeries(treatmentUnitsToGenerateFor);

            // True from generateTreatmentPrograms means cancelled, which is turned into false for
            // the caller's loop.
            if (generateTreatmentPrograms(treatmentUnitsToGenerateFor, doTrees, trialPlots))
            {
                _pane.OutputString($"Treatment program generation cancelled by user at {DateTime.Now.ToShortTimeString()}");
                return false;
            }

            ShowProgress(first, last);

            return true;
        }

        /// <summary>
        /// Returns true only when cancellation was requested; otherwise it processes the whole
        /// batch and returns false.
        /// </summary>
        private bool generateTreatmentPrograms(List<TreatmentUnit> treatmentUnits, ControlCategory doTrees, ControlCategory trialPlots)
        {
            // Throws InsufficientMemoryException before the batch starts if about 100 MB cannot be
            // reserved, rather than failing partway through. Mono has no memory gate (its
            // MemoryFailPoint throws NotImplementedException), so there the batch starts at once.
            using (Type.GetType("Mono.Runtime") == null ? new System.Runtime.MemoryFailPoint(100) : null)
            {
                List<TreatmentUnit> tuWithResults = new List<TreatmentUnit>();

                foreach (TreatmentUnit treatmentUnit in treatmentUnits)
                {
                    // The horizon is set for every unit, including those skipped below.
                    treatmentUnit.PlanningHorizon = _maxPeriods;

                    // A unit without trial series gets no program, but it is still polled for
                    // cancellation and still has its results cleared.
                    if (treatmentUnit.TrialSerieRevisions.Count == 0)
                    {
                        _pane.OutputString("--- No treatment programs generated for: " + treatmentUnit.Description + ". Reason: TreatmentUnit has not trial series");
                    }
                    else
                    {
                        _lastTreatmentUnitDescription = treatmentUnit.Description;
                        treatmentUnit.PlanningHorizon = _maxPeriods;
                        // The forest domain template named "Active" is looked up again for each
                        // unit.
                        treatmentUnit.ForestDomain = ProjectItemLoader<ForestDomainTemplate>.FindItem(_project, "Active", true).GetDefaultDomain();

                        TreatmentProgram treatmentProgram = _programGenerator.GenerateTreatmentProgram(treatmentUnit, doTrees, trialPlots);
                        _simulation.SaveTreatmentProgram(treatmentProgram);

                        tuWithResults.Add(treatmentUnit);
                    }

                    // Returning true leaves the using block early, so this batch is neither logged
                    // to file, cleared nor partially saved.
                    if (Cancelled()) //every treatment unit wait for a users to cancel
                        return true;
                }

                // Only units that actually received a program are logged.
                if (_logToFile && tuWithResults.Count > 0)
                {
                    logTreatmentUnitsToFile(tuWithResults);
                }

                // Every unit in the batch is cleared, skipped ones included.
                foreach (TreatmentUnit treatmentUnit in treatmentUnits)
                {
                    treatmentUnit.ClearResults(); // then the memeory could be garbage collected, since we don't bind references for the treatmentunits from simulation 
                }
                // Runs once per finished batch; the full Save comes only after the last batch in
                // GenerateTreatmentPrograms.
                _simulation.SavePartial();
            }

            return false;
        }

        private void logTreatmentUnitsToFile(List<TreatmentUnit> treatmentUnits)
        {
            // The logger is created at the start of GenerateTreatmentPrograms, so it is null only
            // before the first run.
            if (_treatmentUnitLogger == null)
                return;

            _treatmentUnitLogger.LogTreesInTreatmentUnitsToFile(treatmentUnits, _logPeriods, _logSpecies, true);
        }

        private bool Cancelled()
        {
            // A fresh args object is used per poll; with no subscribers Cancel stays false and
            // generation runs to the end.
            CancelEventArgs e = new CancelEventArgs();
            OnStepped(e);
            return e.Cancel;
        }

        private void ShowProgress(TreatmentUnit first, TreatmentUnit last)
        {
            string message = $"Treatment programs generated for: {first.Description} - {last.Description}";
            _pane.OutputString(message);
        }

        private void OnStepped(CancelEventArgs e)
        {
            // The local copy means a handler unsubscribing between the check and the call cannot
            // leave a null delegate to invoke.
            CancelEventHandler progressChanged = ProgressChanged;
            if (progressChanged != null)
                progressChanged(this, e);
        }

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        public int NumberOfBigSteps
        {
            // The count is read from the analysis area on each access rather than cached.
            get { return _analysisArea.TreatmentUnitCountInSelectedAreas; }
        }

        public void DoWork()
        {
            // The work runs on the calling thread, and failures reach the caller after being
            // written to the pane.
            GenerateTreatmentPrograms();
        }
    }
}
