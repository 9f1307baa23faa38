/*
 * Re-runs a stored strategic simulation or optimization as a new simulation. The dialog builder
 * lists the candidate runs for the chosen program type in a combo box and keeps the dialog in
 * _dialog. getTreatmentProgramManager later reads the selected run and log settings from that
 * field, so the dialog has to be built first. The new simulation copies planning periods, discount
 * rate, period midpoint and random seed from the chosen run. Runs whose management systems include
 * FI are refused with a message. Outside regional applications, the manager also gets four
 * predicates that read forest fuel and stump extraction flags per control category.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI
{
    public class GenerateProgramsBasedOnOptimizationCommand : GenerateTreatmentProgramsCommand
    {
        /// <summary>
        /// Picks both the dialog title and which runs are listed; a value other than Optimization
        /// or Simulation lists no runs and leaves the combo header empty.
        /// </summary>
        private readonly ResultType _programType;
        /// <summary>
        /// Assigned in getSelectResultTypesDialog and read in getTreatmentProgramManager; it stays
        /// null until the dialog has been built.
        /// </summary>
        private SelectResultTypesDialog _dialog;

        public GenerateProgramsBasedOnOptimizationCommand(ResultType program, SetText updateStatus,
            System.EventHandler showOutputWindow)
            : base(updateStatus, showOutputWindow)
        {
            _programType = program;
        }

        protected override SelectResultTypesDialog getSelectResultTypesDialog(bool pricelistCalculated)
        {
            var dialog = new SelectResultTypesDialog("BasedOnOptimization");
            dialog.ResultControl.Mode = ResultControl.SelectionMode.MultipleProperties;
            dialog.ResultControl.Properties = ResultCollection.AllowedProperties.NumericOnly;
            dialog.ResultControl.Types = ResultCollection.AllowedTypes.TreatmentResults;

            // Max period and period midpoint are hidden because the re-run takes the planning
            // periods and period midpoint from the chosen run, and the simulation name is hidden
            // because the description is set from that run.
            dialog.ShowMaxPeriodOption(false);
            dialog.ShowSimulationNameOption(false);
            dialog.ShowDiscountRateOption(true);
            dialog.ShowPeriodMidthOptions(false);
            dialog.ShowOptimizationSimulationOption(true);

            dialog.ShowLogOptions(true, true);

            dialog.MaxPeriods = AnalysisArea.PlanningHorizon;
            dialog.MaxNumPrograms = AnalysisArea.MaxNumPrograms;
            dialog.DiscountRate = AnalysisArea.DiscountRate;
            dialog.PeriodMidth = AnalysisArea.PeriodMidth;
            dialog.UseTreatmentProposals = AnalysisArea.UseTreatmentProposals;
            dialog.LogToFile = AnalysisArea.LogToFile;
            dialog.LogPeriods = AnalysisArea.LogPeriods;
            dialog.LogSpecies = AnalysisArea.LogSpecies;

            dialog.ResultControl.AbideMandatoryProperty = true;
            dialog.ResultControl.AddPropertyFilter(typeof(Statistics.StatisticsData));
            dialog.ResultControl.ResultVariables.Populate();
            dialog.ResultControl.BuildTree();

            // The title defaults to re-running a simulation and is replaced only for
            // optimizations.
            dialog.Title = Properties.Resources.Resources_GenerateProgramsBasedOnOptimizationCommand_Re_run_simulation;
            if (_programType == ResultType.Optimization) dialog.Title = Properties.Resources.GenerateProgramsBasedOnOptimizationCommand_Re_run_optimization;

            foreach (var t in TreatmentProgramGenerator.MandatoryResultTypes)
            {
                dialog.ResultControl.DisableType(t, true);
            }

            if (!pricelistCalculated)
            {
                dialog.ResultControl.DisableType(typeof(ValueData), false);
            }

            var simTypes = new List<SimulationTypesContainer>();

            // Stays empty when the program type matches neither branch below.
            string header = string.Empty;

            // Only optimizations of strategic simulations are listed. Each entry is labelled with the
            // simulation description, or its number when the description is empty, followed by the
            // optimization description, so simulation 3 with optimization "Max NPV" becomes "3 -
            // Max NPV".
            if (_programType == ResultType.Optimization)
            {
                header = Properties.Resources.GenerateProgramsBasedOnOptimizationCommand_Select_optimization;
                foreach (var opt in SimulationManager.GetOptimizations())
                {
                    if (opt.SimulationType == SimulationType.Strategic)
                    {
                        var name = !string.IsNullOrEmpty(opt.Simulation.Description) ? opt.Simulation.Description : opt.SimulationNo.ToString();
                        simTypes.Add(new SimulationTypesContainer(name+" - "+ opt.Description, 
                            opt.Guid,
                            opt.Simulation, 
                            opt.Simulation.SelectedProperties,
                            _programType, 
                            opt.OptimizationDate));
                    }
                }
            }
            else if (_programType == ResultType.Simulation)
            {
                header = Properties.Resources.GenerateProgramsBasedOnOptimizationCommand_Select_simulation;
                // Every strategic simulation is listed under its FormattedName and dated by its
                // SimulationDate, with no filtering.
                foreach (var sim in SimulationManager.StrategicSimulations)
                {
                    simTypes.Add(new SimulationTypesContainer(sim.FormattedName, sim.Guid, sim, sim.SelectedProperties, _programType, sim.SimulationDate));
                }
            }

            dialog.LoadSimulationsCombo(simTypes, header);
            // Kept so the manager step can read the user's selection and log choices from this
            // same dialog.
            _dialog = dialog;

            return dialog;
        }

        /// <summary>
        /// The base class would overwrite the random seed settings, so they are saved first and
        /// restored afterwards; this run takes its seed from the chosen run instead. The log
        /// settings are stored here, as only this dialog shows them.
        /// </summary>
        protected override void StoreSettings(SelectResultTypesDialog selectResTypeDialog)
        {
            // Maintain current settings for random seed
            var oldSetting = AnalysisArea.RandomSeedPickedByUser;
            var seed = AnalysisArea.RandomSeed;
            base.StoreSettings(selectResTypeDialog);
            AnalysisArea.RandomSeedPickedByUser = oldSetting;
            AnalysisArea.RandomSeed = seed;
            AnalysisArea.LogToFile = selectResTypeDialog.LogToFile;
            AnalysisArea.LogPeriods = selectResTypeDialog.LogPeriods;
            AnalysisArea.LogSpecies = selectResTypeDialog.LogSpecies;
        }

        /// <summary>
        /// Only a missing analysis area stops the command here; it shows a message and returns
        /// false.
        /// </summary>
        protected override bool ValidateAnalysisArea()
        {
            if (AnalysisArea == null)
            {
                MessageBox.Show(Properties.Resources.GenerateTreatmentProgramsCommand_No_project, 
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            return true;
        }
        protected override ILongRunningOperation getTreatmentProgramManager(Simulation simulation)
        {
            // Assumes the dialog has been built and a run is selected, since SelectedSimulation is
            // used without a null check.
            var parentSim = _dialog.SelectedSimulation;
            // The FI check runs before any field of the new simulation is changed, so a refused
            // run leaves the simulation as it was.
            if (parentSim.Simulation.ManagementSystems.Contains(TreatmentManagement.FI))
            {
                MessageBox.Show(Properties.Resources.GenerateProgramsBasedOnOptimizationCommand_Management_System_Text,
                    Properties.Resources.GenerateProgramsBasedOnOptimizationCommand_Management_System_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            var logPeriods = _dialog.LogPeriods;
            var logTypes = _dialog.LogSpecies;
            simulation.Description = "Based on " + parentSim.Name;

            // With no active project a null operation is returned; by then the description has
            // already been set.
            var proj = Service<IProjectService>.Get().ActiveProject;
            if (proj == null) return null;

            // These copies override whatever the dialog stored, so the re-run keeps the parent's
            // horizon, discounting, midpoint and seed, which makes the random draws repeatable.
            simulation.NoOfPlanningPeriods = parentSim.Simulation.NoOfPlanningPeriods;
            simulation.DiscountRate = parentSim.Simulation.DiscountRate;
            simulation.PeriodMidPoint = parentSim.Simulation.PeriodMidPoint;
            simulation.RandomSeed = parentSim.Simulation.RandomSeed;

            // Regional applications get the manager without the forest fuel and stump predicates.
            if (ProgramBase.IsRegionalApplication())
            {
                return new RerunSimulationProgramManager(proj, parentSim, simulation, logPeriods, logTypes);
            }
            else
            {
                return new RerunSimulationProgramManager(proj, parentSim, simulation, logPeriods, logTypes)
                {
                    ForestFuelThinning = forestFuelExtractionThinning,
                    ForestFuelSelection = forestFuelExtractionSelection,
                    ForestFuelFinalFelling = forestFuelExtractionFinalFelling,
                    StumpExtractionFinalFelling = stumpExtractionFinalFelling
                };
            }
        }

        /// <summary>
        /// Each predicate returns false when the control category has no TpgControlTable, so a
        /// missing table means no extraction.
        /// </summary>
        private bool forestFuelExtractionThinning(IControlCategory cc)
        {
            var ttControls = cc.GetControlTable<TpgControlTable>();
            return ttControls != null && ttControls.ForestFuelExtractionThinning;
        }

        private bool forestFuelExtractionSelection(IControlCategory cc)
        {
            var ttControls = cc.GetControlTable<TpgControlTable>();
            return ttControls != null && ttControls.ForestFuelExtractionSelectionFelling;
        }

        private bool forestFuelExtractionFinalFelling(IControlCategory cc)
        {
            var ttControls = cc.GetControlTable<TpgControlTable>();
            return ttControls != null && ttControls.ForestFuelExtractionFinalFelling;
        }
        /// <summary>
        /// Stump extraction needs the final-felling fuel flag and a positive stump utilization in
        /// the treatment model table; for example, a Stump value of 0.0 gives false even with the
        /// flag set.
        /// </summary>
        private bool stumpExtractionFinalFelling(IControlCategory cc)
        {
            var ttControls = cc.GetControlTable<TpgControlTable>();
            var mcControl = cc.GetControlTable<TreatmentModelControlTable>();
            return ttControls != null && ttControls.ForestFuelExtractionFinalFelling && mcControl != null && mcControl.Utilization.Stump > 0.0;
        }
    }
}
