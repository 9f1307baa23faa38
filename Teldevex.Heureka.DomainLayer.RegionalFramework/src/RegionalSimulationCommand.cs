/*
 * Runs a regional simulation through a sequence of dialogs. It checks the price list, makes sure a
 * writable result database is configured, copies the user's run settings into the analysis area
 * and its own properties, then creates a simulation record behind a progress form and wraps it in
 * a SimulationController. The base class decides when each override is called.
 * SetSimulationSettingsFromUserInput must run before GetSimulationController, because the
 * controller is built from the name, selected properties, log filters, verbosity and start-year
 * simulation stored there.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer;

using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.UICommands;

using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;

using Teldevex.Heureka.DomainLayer.RegionalFramework.Properties;
using Teldevex.Heureka.DomainLayer.RegionalFramework.UI;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Shares state between overrides only through the protected properties below, so each step
    /// reads what an earlier step stored.
    /// </summary>
    public class RegionalSimulationCommand : RegionalSimulationCommandBase
    {
        #region Properties
        protected SimulationManager SimulationManager { get; }
        /// <summary>
        /// Assigned by GetSimulationController and null when creation failed or was cancelled;
        /// DeleteSimulation passes this value to the manager as it stands.
        /// </summary>
        protected Simulation Simulation { get; set; }
        protected string SimulationName { get; set; }
        protected StartYearManager StartYearManager { get; }
        /// <summary>
        /// Looked up by the GUID chosen in the dialog; an empty one gets its start and reference
        /// year from the dialog's reference year.
        /// </summary>
        protected StartYearSimulation StartYearSimulation { get; set; }
        /// <summary>
        /// Copied from the dialog in SetSimulationSettingsFromUserInput and passed, together with
        /// LogSpecies, to the SimulationController.
        /// </summary>
        protected IList<int> LogPeriods { get; set; }
        protected ISet<SpeciesGroupCode> LogSpecies { get; set; }
        #endregion

        #region constructors
        public RegionalSimulationCommand(SetText updateStatus)
            : base(updateStatus)
        {
            // Project and AnalysisArea come from the base class, so both must already be available
            // once the base constructor has run.
            this.SimulationManager = ResultConfiguration.GetResultConfiguration(this.Project).SimulationManager;
            this.StartYearManager = new StartYearManager(this.AnalysisArea.ForestDb);
        }
        #endregion

        #region public override methods
        /// <summary>
        /// A null price list shows a warning and fails without validating. Otherwise the result is
        /// read from pricelist.IsValid after ValidatePricelistCommand has run on it.
        /// </summary>
        protected override bool PriceListIsValid(Pricelist pricelist)
        {
            if (pricelist == null)
            {
                MessageBox.Show(Resources.RegionalSimulationCommand_PricelistValid_Text,
                    Resources.RegionalSimulationCommand_PricelistValid_Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            var validateCommand = new ValidatePricelistCommand(pricelist);
            validateCommand.Do();

            return pricelist.IsValid;
        }

        /// <summary>
        /// A target database that already has a known provider is kept without asking. Only a
        /// missing one, or one whose provider is Unknown, opens the writable database picker, and
        /// cancelling the picker returns false.
        /// </summary>
        protected override bool SetResultConfiguration()
        {
            var config = (ResultConfiguration)Project.GetItem(typeof(ResultConfiguration));

            if (config.TargetDb == null || config.TargetDb.Provider == DbProvider.Unknown)
            {
                var selectDb = new SelectDbDialog() { Write = true };
                selectDb.SetRequiredTables(true, SimulationManager.RequiredTables);
                selectDb.DatabaseType = DatabaseType.ResultDb;
                if (selectDb.ShowDialog() == DialogResult.OK)
                {
                    var db = new DBInfo(DatabaseType.ResultDb, selectDb.ConnectionProvider, selectDb.ConnectionString);
                    config.TargetDb = db;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false when the dialog is not confirmed or the user declines the start-year
        /// warning. The analysis area settings are assigned before the start-year check, so they
        /// stay changed even when the warning is declined.
        /// </summary>
        protected override bool SetSimulationSettingsFromUserInput()
        {
            var selectResTypeDlg = new SelectResultTypesDialog("RegionalSimulation") { Title = Resources.RegionalSimulationTitle };
            var result = this.ShowResultTypesDialog(selectResTypeDlg, this.Pricelist);

            if (result != DialogResult.OK)
            {
                return false;
            }

            this.SimulationName             = selectResTypeDlg.SimulationName;
            this.AnalysisArea.ReferenceYear = selectResTypeDlg.ReferenceYear;
            this.AnalysisArea.PlanningHorizon = selectResTypeDlg.MaxPeriods;
            this.AnalysisArea.DiscountRate = selectResTypeDlg.DiscountRate;
            this.AnalysisArea.RandomSeedPickedByUser = selectResTypeDlg.RandomSeed;
            this.AnalysisArea.AssignmentRandomSeedPickedByUser = selectResTypeDlg.AssignmentRandomSeed;
            this.AnalysisArea.AdditionalPeriods = selectResTypeDlg.AdditionalPeriods;
            this.AnalysisArea.PeriodMidth = false; // this is not supported
            this.AnalysisArea.LogToFile = selectResTypeDlg.LogToFile;
            this.AnalysisArea.LogPeriods = selectResTypeDlg.LogPeriods;
            this.AnalysisArea.LogSpecies = selectResTypeDlg.LogSpecies;

            this.SelectedTypes      = selectResTypeDlg.ResultControl.GetSelectedTypes();
            this.SelectedProperties = selectResTypeDlg.ResultControl.GetSelectedTypesAndResultProperties();

            // The chosen GUID comes from the list that ShowResultTypesDialog loaded from the same
            // StartYearManager.
            this.StartYearSimulation = this.StartYearManager.GetStartYearSimulation(selectResTypeDlg.StartYearSimulation.SimulationGuid);
            if (this.StartYearSimulation.IsEmptySimulation)
            {
                this.StartYearSimulation.StartYear      = selectResTypeDlg.ReferenceYear;
                this.StartYearSimulation.ReferenceYear  = selectResTypeDlg.ReferenceYear;
            }
            else
            {
                // Counts selected treatment units across all areas that the start-year simulation
                // does not contain. For example, areas with 3 and 2 selected units, of which 1 and
                // 0 are contained, give 2 + 2 = 4, so the warning appears.
                var notIncludedInStartSimulation = this.AnalysisArea.Areas.Cast<Forest.Area>().Sum(area => area.SelectedTreatmentUnitInfos.Count(x => !this.StartYearSimulation.ContainsTreatmentUnit(x.Guid)));
                if (notIncludedInStartSimulation > 0)
                {
                    if (MessageBox.Show(string.Format("There are {0} treatmentunits in current selection that is not included in selected start year simulation. These treatmentunits will grow without treatments during growth to start period using default control category settings", notIncludedInStartSimulation),
                        System.Windows.Forms.Application.ProductName,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    {
                        return false;
                    }
                }
            }

            // always add ForestDomainData
            if (!SelectedTypes.Contains(typeof(ForestDomainData)))
            {
                // The Contains check keeps ForestDomainData from being added twice when the user
                // already selected it. It is added even if the user left it unchecked.
                SelectedTypes.Add(typeof(ForestDomainData));
            }

            this.VerboseOutput = selectResTypeDlg.VerboseOutput;
            this.LogPeriods = selectResTypeDlg.LogPeriods;
            this.LogSpecies = selectResTypeDlg.LogSpecies;

            return true;
        }

        /// <summary>
        /// Runs SimulationCreatorWorker inside a modal ProgressForm, which the using block
        /// disposes. The error is checked before the dialog result, so a failure shows an
        /// ErrorDialog even if the form also reports Cancel. Both an error and a cancel return
        /// null.
        /// </summary>
        protected Simulation CreateSimulation()
        {
            var simCreator = new SimulationCreatorWorker(this.SimulationManager, SimulationType.RegionalSimulation, this.SelectedProperties, this.SimulationName);
            using (var prgDlg = new ProgressForm(simCreator))
            {
                var dialogResult = prgDlg.ShowDialog();
                if (prgDlg.Error != null)
                {
                    new ErrorDialog(prgDlg.Error, false).ShowDialog();
                    return null;
                }

                if (dialogResult == DialogResult.Cancel) { return null; }

                return simCreator.Simulation;
            }
        }

        /// <summary>
        /// Null from CreateSimulation is passed on as a null controller, and Simulation is left
        /// null.
        /// </summary>
        protected override ILongRunningOperation GetSimulationController()
        {
            Simulation = this.CreateSimulation();
            if (Simulation == null)
            {
                return null;
            }

            return new SimulationController(Project, Simulation, LogPeriods, LogSpecies, VerboseOutput, StartYearSimulation);
        }

        /// <summary>
        /// Relies on Simulation having been set by GetSimulationController.
        /// </summary>
        protected override void DeleteSimulation()
        {
            this.SimulationManager.DeleteResult(this.Simulation);
        }
        #endregion

        #region protected virtual methods
        /// <summary>
        /// Prefills the dialog from the analysis area's current values, so earlier choices
        /// reappear, and returns the dialog's result. The result variables are populated and the
        /// tree is built before any type is disabled. Each mandatory result type from
        /// SimulationControllerBase is disabled with true.
        /// </summary>
        protected virtual DialogResult ShowResultTypesDialog(SelectResultTypesDialog selectResTypeDialog, Pricelist pricelist)
        {
            selectResTypeDialog.ResultControl.Mode = ResultControl.SelectionMode.Types;
            selectResTypeDialog.ResultControl.Types = (ResultCollection.AllowedTypes.InitialResults | ResultCollection.AllowedTypes.SingleResults | ResultCollection.AllowedTypes.ClassDistributedResults | ResultCollection.AllowedTypes.TreatmentResults);
            selectResTypeDialog.ResultControl.Properties = ResultCollection.AllowedProperties.TreatmentRow;
            selectResTypeDialog.MaxPeriods = this.AnalysisArea.PlanningHorizon;
            selectResTypeDialog.DiscountRate = this.AnalysisArea.DiscountRate;
            selectResTypeDialog.PeriodMidth = this.AnalysisArea.PeriodMidth;
            selectResTypeDialog.AdditionalPeriods = this.AnalysisArea.AdditionalPeriods;

            selectResTypeDialog.ResultControl.AbideMandatoryProperty = true;
            selectResTypeDialog.ResultControl.ResultVariables.Populate();
            selectResTypeDialog.ResultControl.BuildTree(null, null, null);
            foreach (var type in SimulationControllerBase.MandatoryResultTypes)
            {
                selectResTypeDialog.ResultControl.DisableType(type, true);
            }

            selectResTypeDialog.ShowStartYearOption(true);
            selectResTypeDialog.ShowVerboseOutputOption(true);
            selectResTypeDialog.ShowSimulationNameOption(true);
            selectResTypeDialog.ShowDiscountRateOption(true);
            selectResTypeDialog.ShowLogOptions(true, true);
            selectResTypeDialog.ShowMaxPrograms(false);

            selectResTypeDialog.ShowRandomSeed(true);

            selectResTypeDialog.LogToFile = this.AnalysisArea.LogToFile;
            selectResTypeDialog.LogSpecies = this.AnalysisArea.LogSpecies;
            selectResTypeDialog.LogPeriods = this.AnalysisArea.LogPeriods;

            selectResTypeDialog.ShowAdditionalPeriodsOption(true);
            selectResTypeDialog.ShowAssignmentRandomSeedPanel(true);
            selectResTypeDialog.RandomSeed = this.AnalysisArea.RandomSeedPickedByUser;
            selectResTypeDialog.AssignmentRandomSeed = this.AnalysisArea.AssignmentRandomSeedPickedByUser;

            // Passes the list of start-year simulations to the dialog; the selection made there is
            // resolved back through StartYearManager after the dialog closes.
            selectResTypeDialog.LoadStartYearSimulations(this.StartYearManager.ListStartYearSimulations(true));

            selectResTypeDialog.Height = 720;

            // ValueData is disabled (with false) when the price list is null or
            // IsPricelistCalculated returns false. The null check comes first, so the method is
            // never called on a null list.
            if (pricelist == null || !pricelist.IsPricelistCalculated())
            {
                // No valid pricelist, ValueData not applicable and disabled
                selectResTypeDialog.ResultControl.DisableType(typeof(ValueData), false);
            }

            return selectResTypeDialog.ShowDialog();
        }
        #endregion
    }
}
