/*
 * Sets up the dialog for generating treatment programs again from an earlier strategic
 * optimization or simulation, with given result properties already checked. The overridden dialog
 * factory creates a SelectResultTypesDialog under the fixed key "StrategicTPG" and copies the
 * analysis area's current settings into it. It then fills the simulation combo with the strategic
 * optimizations or simulations that match the program type and checks each missing property. The
 * factory keeps the finished dialog in a field. The analysis area check only rejects a missing
 * area, with a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.ResultCollection;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.DomainLayer.Statistics;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI
{
    /// <summary>
    /// Command for generating treatment programs again with missing result parameters added.
    /// </summary>
    public class GenerateProgramWithMissingParametersCommand : GenerateTreatmentProgramsCommand
    {
        /// <summary>
        /// Last dialog built by getSelectResultTypesDialog; each call overwrites it.
        /// </summary>
        private SelectResultTypesDialog _dialog;
        /// <summary>
        /// Chooses the dialog title and which list fills the simulation combo. Any value other than
        /// Optimization gets the simulation title; a value that is neither Optimization nor
        /// Simulation leaves the combo list and its prompt text empty.
        /// </summary>
        private readonly ResultType _programType;
        /// <summary>
        /// Properties checked in the dialog after it is set up; it must not be null, because
        /// addMissingResultParameters iterates it with foreach.
        /// </summary>
        List<ResultProperty> _missingResultParameters;
        /// <summary>
        /// Stores the program type and the list reference as given; later changes to the caller's
        /// list are seen by addMissingResultParameters.
        /// </summary>
        public GenerateProgramWithMissingParametersCommand(ResultType program, SetText updateStatus, EventHandler showOutputWindow, List<ResultProperty> missingParameters)
            : base(updateStatus, showOutputWindow)
        {
            _programType = program;
            _missingResultParameters = missingParameters;
        }

        /// <summary>
        /// Settings and the result tree are applied first, so checking the missing properties is
        /// the last change made to the result control before the dialog is returned.
        /// </summary>
        protected override SelectResultTypesDialog getSelectResultTypesDialog(bool pricelistCalculated)
        {
            SelectResultTypesDialog selectResTypeDialog = new SelectResultTypesDialog("StrategicTPG");
            setPreviousTpgSettings(selectResTypeDialog, pricelistCalculated);
            addMissingResultParameters(selectResTypeDialog);
            _dialog = selectResTypeDialog;
            return selectResTypeDialog;
        }

        /// <summary>
        /// Only a null analysis area is rejected here; no check is made for selected areas,
        /// treatment unit count or the year range.
        /// </summary>
        protected override bool ValidateAnalysisArea()
        {
            if (AnalysisArea == null)
            {
                MessageBox.Show(Properties.Resources.GenerateTreatmentProgramsCommand_No_project, 
                                Application.ProductName, 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        private void setPreviousTpgSettings(SelectResultTypesDialog selectResTypeDialog, bool pricelistCalculated)
        {
            // Same selection mode, properties and result types as the dialog built in
            // GenerateProgramsCommandBase.
            selectResTypeDialog.ResultControl.Mode = ResultControl.SelectionMode.MultipleProperties;
            selectResTypeDialog.ResultControl.Properties = AllowedProperties.Default;
            selectResTypeDialog.ResultControl.Types = (AllowedTypes.SingleResults | AllowedTypes.ClassDistributedResults);

            // The simulation name, discount rate, period midth and random seed options are shown
            // without any condition; ShowMaxPeriodOption and ShowLogOptions are not called here.
            selectResTypeDialog.ShowSimulationNameOption(true);
            selectResTypeDialog.ShowDiscountRateOption(true);
            selectResTypeDialog.ShowPeriodMidthOptions(true);
            selectResTypeDialog.ShowRandomSeed(true);

            // Seeds the dialog with the analysis area's current values, including the log settings
            // and the user-picked random seed; AnalysisArea must be non-null, or these reads
            // throw.
            selectResTypeDialog.MaxPeriods = AnalysisArea.PlanningHorizon;
            selectResTypeDialog.MaxNumPrograms = AnalysisArea.MaxNumPrograms;
            selectResTypeDialog.DiscountRate = AnalysisArea.DiscountRate;
            selectResTypeDialog.PeriodMidth = AnalysisArea.PeriodMidth;
            selectResTypeDialog.UseTreatmentProposals = AnalysisArea.UseTreatmentProposals;
            selectResTypeDialog.LogToFile = AnalysisArea.LogToFile;
            selectResTypeDialog.LogPeriods = AnalysisArea.LogPeriods;
            selectResTypeDialog.LogSpecies = AnalysisArea.LogSpecies;
            selectResTypeDialog.RandomSeed = AnalysisArea.RandomSeedPickedByUser;
            selectResTypeDialog.ResultControl.AbideMandatoryProperty = true;

            selectResTypeDialog.ResultControl.AddPropertyFilter(typeof(StatisticsData));

            // Populate runs before BuildTree, in the same order as in the base dialog factory.
            selectResTypeDialog.ResultControl.ResultVariables.Populate();
            selectResTypeDialog.ResultControl.BuildTree(null, null, null);

            selectResTypeDialog.Title = (_programType == ResultType.Optimization)
                ? Properties.Resources.GenerateProgramsBasedOnOptimizationCommand_Re_run_optimization
                : Properties.Resources.Resources_GenerateProgramsBasedOnOptimizationCommand_Re_run_simulation;

            // Mandatory types from TreatmentProgramGenerator are disabled with true; ValueData is
            // disabled with false when no pricelist has been calculated.
            foreach (Type type in TreatmentProgramGenerator.MandatoryResultTypes)
                selectResTypeDialog.ResultControl.DisableType(type, true);

            if (!pricelistCalculated)
                selectResTypeDialog.ResultControl.DisableType(typeof(ValueData), false);

            List<SimulationTypesContainer> simulations = new List<SimulationTypesContainer>();

            string noneCreatedText = string.Empty;

            if (_programType == ResultType.Optimization)
            {
                noneCreatedText = Properties.Resources.GenerateProgramsBasedOnOptimizationCommand_Select_optimization;
                foreach (IOptimization optimization in SimulationManager.GetOptimizations())
                {
                    // Only strategic optimizations are listed; any other simulation type is
                    // skipped.
                    if (optimization.SimulationType == SimulationType.Strategic)
                    {
                        // Label is "<simulation> - <optimization>", with the simulation
                        // description or, if that is null or empty, its number: an empty
                        // description, SimulationNo 3 and optimization description "A" give "3 -
                        // A".
                        string simulationName = (!String.IsNullOrEmpty(optimization.Simulation.Description))
                                                    ? optimization.Simulation.Description
                                                    : optimization.SimulationNo.ToString();

                        simulations.Add(new SimulationTypesContainer(simulationName + " - " + optimization.Description,
                                                                     optimization.Guid,
                                                                     optimization.Simulation,
                                                                     optimization.Simulation.SelectedProperties,
                                                                     _programType,
                                                                     optimization.OptimizationDate));
                    }
                }
            }
            else if (_programType == ResultType.Simulation)
            {
                noneCreatedText = Properties.Resources.GenerateProgramsBasedOnOptimizationCommand_Select_simulation;
                foreach (Simulation sim in SimulationManager.StrategicSimulations)
                {
                    // Every strategic simulation is listed under its formatted name and simulation
                    // date.
                    simulations.Add(new SimulationTypesContainer(sim.FormattedName, sim.Guid, sim, sim.SelectedProperties, _programType, sim.SimulationDate));
                }
            }

            selectResTypeDialog.LoadSimulationsCombo(simulations, noneCreatedText);
        }

        private void addMissingResultParameters(SelectResultTypesDialog selectResTypeDialog)
        {
            // Each listed property is checked with false as the second argument; a property listed
            // twice is simply checked twice.
            foreach (ResultProperty prop in _missingResultParameters)
            {
                selectResTypeDialog.ResultControl.CheckProperty(prop, false);
            }
        }

        /// <summary>
        /// Reads the thinning fuel extraction flag from the category's TpgControlTable and returns
        /// false when the category has no such table.
        /// </summary>
        private bool forestFuelExtractionThinning(IControlCategory cc)
        {
            TpgControlTable tpgControlTable = cc.GetControlTable<TpgControlTable>();
            if (tpgControlTable == null)
                return false;

            return tpgControlTable.ForestFuelExtractionThinning;
        }

        /// <summary>
        /// Same as the thinning lookup, but reads the selection felling flag.
        /// </summary>
        private bool forestFuelExtractionSelection(IControlCategory cc)
        {
            TpgControlTable tpgControlTable = cc.GetControlTable<TpgControlTable>();
            if (tpgControlTable == null)
                return false;

            return tpgControlTable.ForestFuelExtractionSelectionFelling;
        }

        /// <summary>
        /// Same lookup, reading the final felling fuel extraction flag.
        /// </summary>
        private bool forestFuelExtractionFinalFelling(IControlCategory cc)
        {
            TpgControlTable tpgControlTable = cc.GetControlTable<TpgControlTable>();
            if (tpgControlTable == null)
                return false;

            return tpgControlTable.ForestFuelExtractionFinalFelling;
        }

        /// <summary>
        /// True only when final felling fuel extraction is on and a TreatmentModelControlTable
        /// exists with stump utilization above zero. A missing table of either kind gives false,
        /// and so does the flag being on with Stump 0.
        /// </summary>
        private bool stumpExtractionFinalFelling(IControlCategory cc)
        {
            TpgControlTable tpgControlTable = cc.GetControlTable<TpgControlTable>();
            TreatmentModelControlTable tmModelControlTable = cc.GetControlTable<TreatmentModelControlTable>();
            if (tpgControlTable == null)
                return false;

            return (tpgControlTable.ForestFuelExtractionFinalFelling && tmModelControlTable != null && tmModelControlTable.Utilization.Stump > 0);
        }
    }
}
