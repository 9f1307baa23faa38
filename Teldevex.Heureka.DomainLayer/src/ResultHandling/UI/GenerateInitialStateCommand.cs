/*
 * Generates the initial state of the selected treatment units of the project's analysis area and
 * stores it in the forest database: each unit is loaded for one period, initialized by the
 * treatment unit engine with the project's default control category and domain settings (as the
 * area projector does), and its results are saved through the initial state. The units' earlier
 * initial state is deleted first, unless only units without one are to be generated. With show the
 * work runs behind a progress dialog; otherwise Do runs it in the calling thread. A caller that
 * reruns the existence check itself (rerun) is not sent InitialStateChanged.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class GenerateInitialStateCommand : CommandBase, ILongRunningOperation
    {
        private readonly InitialStateManager _initialStateManager;
        private readonly SetText _statusText;
        private readonly bool _show;
        private readonly bool _rerun;

        public GenerateInitialStateCommand(InitialStateManager initialStateManager, SetText statusText, bool show, bool rerun)
        {
            _initialStateManager = initialStateManager;
            _statusText = statusText;
            _show = show;
            _rerun = rerun;
        }

        /// <summary>
        /// Keeps the stored initial state and generates it only for the units that have none.
        /// </summary>
        public bool SkipRemovalAndOnlyGenerateForNewTreatmentUnits { get; set; }

        public int NumberOfBigSteps => 1;

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        public override void Do()
        {
            if (!_show)
            {
                DoWork();
                return;
            }
            using (var progressForm = new ProgressForm(this))
            {
                if (progressForm.ShowDialog() == DialogResult.Abort)
                {
                    using (var errorDialog = new ErrorDialog(progressForm.Error, true))
                    {
                        errorDialog.ShowDialog();
                    }
                }
            }
        }

        public void DoWork()
        {
            // Parallel Monte Carlo runs each generate what is missing: one at a time, so each unit's
            // initial state is stored once.
            lock (_initialStateManager)
            {
                var analysisArea = _initialStateManager.AnalysisArea;
                var treatmentUnitGuids = new HashSet<Guid>(analysisArea.SelectedTreatmentUnitGuids);
                if (SkipRemovalAndOnlyGenerateForNewTreatmentUnits)
                {
                    _initialStateManager.InitialStateExists(treatmentUnitGuids, false, out var unitsWithInitialState);
                    treatmentUnitGuids.ExceptWith(unitsWithInitialState);
                }
                else
                {
                    _initialStateManager.DeleteInitialState(treatmentUnitGuids);
                }

                if (treatmentUnitGuids.Count > 0)
                {
                    generate(analysisArea, treatmentUnitGuids);
                }

                _initialStateManager.ClearCache();
                if (!_rerun)
                {
                    _initialStateManager.onInitialStateChanged();
                }
            }
        }

        private void generate(AnalysisArea analysisArea, ISet<Guid> treatmentUnitGuids)
        {
            string status = Resources.GenerateInitialStateCommand_dlgTitle;
            StatusChanged?.Invoke(this, new StatusEventArgs(status, treatmentUnitGuids.Count));
            _statusText?.Invoke(status);

            var project = _initialStateManager.Project;
            var controlCategory = ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory);
            var domainCategory = ControlCategory.GetDefault(project, ControlCategoryType.DomainSettingsCategory);
            var treatmentUnitInfos = analysisArea.Areas.SelectMany(a => a.SelectedTreatmentUnitInfos)
                                                 .Where(i => treatmentUnitGuids.Contains(i.Guid)).ToList();
            var treatmentUnits = analysisArea.GetForestManager().GetTreatmentUnits(treatmentUnitInfos, 1);

            var initialState = _initialStateManager.InitialStateSimulation(treatmentUnitGuids);
            var engine = new TreatmentUnitEngine(controlCategory, domainCategory, analysisArea.ForestDb);
            PeriodHandler.UpdateSimulationParametersStrategic(false);
            var treatmentModel = controlCategory.GetControlTable<TreatmentModelControlTable>().ValidOrThrow("TreatmentModelControlTable");
            foreach (var treatmentUnit in treatmentUnits)
            {
                engine.Initialize(treatmentUnit, treatmentModel.GetRegenerationSpecificationForTreatmentUnit(treatmentUnit), new double[] { 0 }, true, false);
                initialState.SaveTreatmentProgram(new TreatmentProgram(treatmentUnit, initialState.ResultTypes));
                if (onProgressChanged())
                {
                    return;
                }
            }
            initialState.Save();
        }

        /// <summary>
        /// True when a progress handler asked to cancel: the remaining units are left out and the
        /// buffered results are not saved.
        /// </summary>
        private bool onProgressChanged()
        {
            var e = new CancelEventArgs();
            ProgressChanged?.Invoke(this, e);
            return e.Cancel;
        }
    }
}
