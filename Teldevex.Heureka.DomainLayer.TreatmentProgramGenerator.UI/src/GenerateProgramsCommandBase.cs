/*
 * Runs the interactive generation of treatment programs: a chain of checks, a result-type dialog,
 * creation of a simulation, then a long-running treatment program operation on it. Do checks the
 * analysis area, forest domain template, climate scenario, pricelists and target result database
 * in that order and stops at the first failure, each check showing its own message. Dialog values
 * are written back to the analysis area and the project is saved. Two ProgressForms then run a
 * SimulationCreatorWorker and the operation from GetTreatmentProgramManager, and a cancelled or
 * failed second step deletes the created simulation. Virtual members let subclasses change the
 * checks, the result types and the operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using static Teldevex.Heureka.DomainLayer.Forest.ResultCollection;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.DomainLayer.Statistics;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI
{
    public class GenerateProgramsCommandBase : CommandBase
    {


        /// <summary>
        /// Option flags given defaults in the constructor and read when the dialog is built, so a
        /// subclass must set them before Do runs.
        /// </summary>
        protected bool ShowPeriodMidthOption { get; set; }
        protected bool ShowMaxPeriodOption { get; set; }
        protected bool ShowLogOption { get; set; }
        protected bool ShowRandomSeed { get; set; }

        /// <summary>
        /// Not readonly: TargetDbIsValid replaces it when it is null or its provider is Unknown, so
        /// later calls of Do on the same instance skip the database prompt.
        /// </summary>
        private DBInfo _targetDb;

        #region Fields
        /// <summary>
        /// Null when the project holds no AnalysisArea; AnalysisAreaIsValid reports that case, the
        /// constructor does not.
        /// </summary>
        readonly AnalysisArea _analysisArea;
        readonly SimulationManager _simulationManager;

        readonly SetText _updateStatus;
        readonly EventHandler _showOutputWindow;
        /// <summary>
        /// Key given to SelectResultTypesDialog when the base dialog is built.
        /// </summary>
        private string _settingsKey;
        #endregion

        #region Constructors
        /// <summary>
        /// Throws InvalidOperationException when there is no active project and
        /// HeurekaConfigurationErrorException when the project has no ResultConfiguration; these
        /// reach the caller rather than an error dialog.
        /// </summary>
        public GenerateProgramsCommandBase(SetText updateStatus, EventHandler showOutputWindow, string settingsKey)
        {
            IProject project = Service<IProjectService>.Get().ActiveProject;

            if (project == null)
                throw new InvalidOperationException("Cannot generate treatment programs if there is no active project");

            _analysisArea = (AnalysisArea)project.GetItem(typeof(AnalysisArea));
            ResultConfiguration result = (ResultConfiguration)project.GetItem(typeof(ResultConfiguration));

            if (result == null)
                throw new HeurekaConfigurationErrorException("Result database configuration not defined");

            _targetDb = result.TargetDb;
            _simulationManager = result.SimulationManager;
            _updateStatus = updateStatus;
            _showOutputWindow = showOutputWindow;
            _settingsKey = settingsKey;            
            
            // Defaults show the period midth and max period options and hide the log and random
            // seed options; a subclass constructor runs after this and can change them.
            ShowPeriodMidthOption = true;
            ShowMaxPeriodOption = true;
            ShowLogOption = false;
            ShowRandomSeed = false;
        }
        #endregion

        #region Interface Implementations
        /// <summary>
        /// Any exception inside the try, including one from a check, ends in the failed status and
        /// an error dialog; finally disposes the dialog on every path.
        /// </summary>
        public override void Do()
        {
            SelectResultTypesDialog selectResTypeDialog = null;
            try
            {
                if (!AnalysisAreaIsValid())
                    return;

                if (!ForestDomainTemplateIsValid())
                    return;

                if (!ClimateScenarioIsValid())
                    return;

                // A null pricelist, which GetPricelist returns when any project pricelist is
                // invalid, does not stop the run; the dialog then disables ValueData. Only a
                // non-null invalid pricelist ends Do here.
                Pricelist pricelist = GetPricelist();
                if ((pricelist != null) && !pricelist.IsValid)
                    return;

                if (!TargetDbIsValid())
                    return;

                selectResTypeDialog = getSelectResultTypesDialog(pricelist); 
                
                // On Cancel the analysis area is left untouched; dialog values are copied into it
                // only after OK.
                if (selectResTypeDialog.ShowDialog() == DialogResult.Cancel)
                    return;

                string simulationName = selectResTypeDialog.SimulationName;

                _analysisArea.PlanningHorizon = selectResTypeDialog.MaxPeriods;
                _analysisArea.MaxNumPrograms = selectResTypeDialog.MaxNumPrograms;
                _analysisArea.DiscountRate = selectResTypeDialog.DiscountRate;
                _analysisArea.PeriodMidth = selectResTypeDialog.PeriodMidth;
                _analysisArea.UseTreatmentProposals = selectResTypeDialog.UseTreatmentProposals;
                if (ShowLogOption)
                {
                    _analysisArea.LogToFile = selectResTypeDialog.LogToFile; 
                    _analysisArea.LogPeriods = selectResTypeDialog.LogPeriods;
                    _analysisArea.LogSpecies = selectResTypeDialog.LogSpecies;
                }

                // Saving here stores the values just copied into the analysis area before any
                // simulation is created; a read-only project is not saved.
                Project project = (Project)_simulationManager.Project;

                if (project.IsChanged() && !project.ReadOnly)
                    new SaveProjectCommand((Project)_simulationManager.Project).Do();

                // The selection is read before the output window is raised and before either
                // worker starts.
                IDictionary<Type, IList<ResultProperty>> selectedResults = selectResTypeDialog.ResultControl.GetSelectedTypesAndResultProperties(); 
                
                _showOutputWindow?.Invoke(this, EventArgs.Empty);

                // Start is taken before simulation creation, so the reported time covers both
                // progress steps; 15,000,000 ticks, for example, print as "00:00:01.5000000".
                long start = DateTime.Now.Ticks;
                Simulation result;
                // First step creates a PredefinedTreatments simulation named from the dialog with
                // the selected results. Cancel or an error here returns before result is assigned,
                // so nothing is deleted.
                SimulationCreatorWorker worker = new SimulationCreatorWorker(_simulationManager, SimulationType.PredefinedTreatments, selectedResults, simulationName);
                using (ProgressForm form = new ProgressForm(worker))
                {
                    if (form.ShowDialog() == DialogResult.Cancel)
                    {
                        _updateStatus?.Invoke("Treatment Program Generation Cancelled");
                        return;
                    }

                    if (form.Error != null)
                    {
                        new ErrorDialog(form.Error, false).ShowDialog();
                        return;
                    }

                    result = worker.Simulation;
                }

                worker = null;

                // Second step runs the operation from GetTreatmentProgramManager on the new
                // simulation.
                using (ProgressForm progress = new ProgressForm(GetTreatmentProgramManager(_simulationManager.Project, _analysisArea, result)))
                {
                    DialogResult dialogResult = progress.ShowDialog();

                    // Cancel and Abort delete the new simulation through deleteSimulation; any
                    // other dialog result counts as completed and reports the elapsed time.
                    switch (dialogResult)
                    {
                        case DialogResult.Cancel:
                            _updateStatus?.Invoke("Treatment Program Generation Cancelled");
                            deleteSimulation(result);
                            break;
                        case DialogResult.Abort:
                            _updateStatus?.Invoke("Treatment Program Generation Failed");
                            new ErrorDialog(progress.Error, true).ShowDialog();
                            deleteSimulation(result);
                            break;
                        default:
                            long stop = DateTime.Now.Ticks;
                            _updateStatus?.Invoke("Treatment Program Generation Completed, time elapsed: " + new TimeSpan(stop - start).ToString());
                            break;
                    }
                }

                // Saved again after generation, under the same condition: changed and not
                // read-only.
                if (project.IsChanged() && !project.ReadOnly)
                    new SaveProjectCommand((Project)_simulationManager.Project).Do();

            }
            catch (Exception e)
            {
                if (_updateStatus != null)
                    _updateStatus("Treatment Program Generation Failed");
                new ErrorDialog(e, true).ShowDialog();
            }
            finally
            {
                // Null when Do stopped before the dialog was created.
                selectResTypeDialog?.Dispose();
            }
        }

        /// <summary>
        /// Types returned here are disabled with true in the dialog, and getSelectedTypes adds
        /// ForestDomainData when it is among them; by default there are none.
        /// </summary>
        protected virtual Type[] GetMandatoryResultTypes()
        {
            return new Type[0];
        }

        /// <summary>
        /// Types returned here are disabled with false in the dialog; by default there are none.
        /// </summary>
        protected virtual Type[] GetExcludedResultTypes()
        {
            return new Type[0];
        }

        /// <summary>
        /// Hook for the operation run in the second progress step; by default a
        /// TreatmentProgramManager is built for the project, the analysis area and the new
        /// simulation.
        /// </summary>
        protected virtual ILongRunningOperation GetTreatmentProgramManager(IProject project, AnalysisArea analysisArea, Simulation simulation)
        {
            return new TreatmentProgramManager(project, analysisArea, simulation);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Checks run in order and stop at the first failure: missing area, no areas selected, zero
        /// treatment units in them, then MinYear above MaxYear. Zero units gets an extra hint when
        /// inventory years filter the areas. Equal years pass, while MinYear 2030 with MaxYear 2020
        /// fails.
        /// </summary>
        protected virtual bool AnalysisAreaIsValid()
        {
            if (_analysisArea == null)
            {
                MessageBox.Show("No project opened", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            if (!_analysisArea.HasAreas())
            {
                MessageBox.Show("No areas selected for treatment program generation", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            if (_analysisArea.TreatmentUnitCountInSelectedAreas == 0)
            {
                if (_analysisArea.HasInventoryYears)
                {
                    MessageBox.Show("No treatmentunits found for selected areas.\r\n\r\nOne or more of selected areas are marked to filter on inventory year.\r\nGo to the Project page and check that First inventory year and Last inventory year has correct values.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("No treatmentunits exists for selected areas", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                return false;
            }

            if (_analysisArea.MinYear > _analysisArea.MaxYear)
            {
                MessageBox.Show("Min year can't have a bigger value than max year. \r\nPlease change the value for min and max year of your project!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up the template in the active project, not in the simulation manager's project; a
        /// missing or invalid template stops the run with a warning.
        /// </summary>
        protected virtual bool ForestDomainTemplateIsValid()
        {
            //check ForestDomainTemplate
            ForestDomainTemplate forestDomainTemplate = ProjectItemLoader<ForestDomainTemplate>.FindItem(
                Service<IProjectService>.Get().ActiveProject,
                "Active",
                true);

            if (forestDomainTemplate == null)
            {
                MessageBox.Show(
                    "No active forest domain template.\r\nSelect a template and try again.",
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return false;
            }

            if (!forestDomainTemplate.IsValid())
            {
                MessageBox.Show(
                    "Active forest domain template is not valid.\r\nSee forest domain builder for more information.\r\nCorrect the errors and try again.",
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return false;
            }
            return true;
        }

        /// <summary>
        /// A scenario is required only when the default control category has a climate model table
        /// with climate response on; otherwise the check passes. In that case a null scenario stops
        /// the run, and so does a scenario that fails IsValid.
        /// </summary>
        protected virtual bool ClimateScenarioIsValid()
        {
            //check if climate scenario is given
            ClimateModel.ClimateModelControlTable climateModelTable = ((ClimateModel.ClimateModelControlTable)
                ControlCategory.GetDefault(_simulationManager.Project, ControlCategoryType.ControlCategory).GetControlTable(
                typeof(ClimateModel.ClimateModelControlTable), true));

            if (climateModelTable != null && climateModelTable.ApplyClimateResponse)
            {
                if (climateModelTable.ClimateScenario == null)
                {
                    MessageBox.Show("No climate scenario selected.\r\nSelect climate scenario in controltable for climate model and try again.",
                        Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);

                    return false;
                }

                if (!climateModelTable.ClimateScenario.IsValid())
                {
                    MessageBox.Show("Selected climate scenario does not exists in forest database.\r\nSelect another climate scenario in controltable for climate model and try again.",
                        Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the default category's cleaning pricelist, runs ValidatePricelistCommand, then
        /// counts the invalid project pricelists. Any invalid one makes the result null, so three
        /// pricelists with one invalid give null.
        /// </summary>
        protected virtual Pricelist GetPricelist()
        {
            Pricelist pricelist = ControlCategory.GetDefault(_simulationManager.Project, ControlCategoryType.ControlCategory).GetPricelist(TreatmentType.Cleaning, false);

            new ValidatePricelistCommand(null).Do();

            int invalidPricelists = Pricelist.GetProjectPricelists().Count(x => !x.IsValid);
            if (invalidPricelists > 0)
            {
                return null;
            }

            return pricelist;
        }

        /// <summary>
        /// Prompts only when there is no target or its provider is Unknown. The user picks a
        /// writable result database that must have SimulationManager.RequiredTables, and any result
        /// other than OK returns false, which stops Do.
        /// </summary>
        protected bool TargetDbIsValid()
        {
            if (_targetDb == null || _targetDb.Provider == DbProvider.Unknown)
            {
                SelectDbDialog selectDb = new SelectDbDialog { Write = true, DatabaseType = DatabaseType.ResultDb };
                selectDb.SetRequiredTables(true, SimulationManager.RequiredTables);
                if (selectDb.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                // The new target is kept in the field and, when the project has a
                // ResultConfiguration, also stored there.
                _targetDb = new DBInfo(DatabaseType.ResultDb, selectDb.ConnectionProvider, selectDb.ConnectionString);

                ResultConfiguration result = (ResultConfiguration)_simulationManager.Project.GetItem(typeof(ResultConfiguration));
                if (result != null)
                {
                    result.TargetDb = _targetDb;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the dialog under _settingsKey, seeded from the analysis area; which options show
        /// follows the Show flags, and the mandatory and excluded type hooks decide the disabled
        /// types.
        /// </summary>
        private SelectResultTypesDialog getSelectResultTypesDialog(Pricelist pricelist)
        {
            SelectResultTypesDialog selectResTypeDialog = new SelectResultTypesDialog(_settingsKey);
            selectResTypeDialog.ResultControl.Mode = ResultControl.SelectionMode.MultipleProperties;
            selectResTypeDialog.ResultControl.Properties = AllowedProperties.Default;
            selectResTypeDialog.ResultControl.Types = (AllowedTypes.SingleResults | AllowedTypes.ClassDistributedResults);
            selectResTypeDialog.MaxPeriods = _analysisArea.PlanningHorizon;
            selectResTypeDialog.MaxNumPrograms = _analysisArea.MaxNumPrograms;
            selectResTypeDialog.DiscountRate = _analysisArea.DiscountRate;
            selectResTypeDialog.PeriodMidth = _analysisArea.PeriodMidth;
            selectResTypeDialog.UseTreatmentProposals = _analysisArea.UseTreatmentProposals;
            selectResTypeDialog.ResultControl.AbideMandatoryProperty = true;

            selectResTypeDialog.ResultControl.AddPropertyFilter(typeof(StatisticsData));            

            selectResTypeDialog.ResultControl.ResultVariables.Populate();
            selectResTypeDialog.ResultControl.BuildTree(null, null, null);

            selectResTypeDialog.ShowSimulationNameOption(true);
            selectResTypeDialog.ShowDiscountRateOption(true);
            selectResTypeDialog.ShowPeriodMidthOptions(ShowPeriodMidthOption);
            selectResTypeDialog.ShowMaxPeriodOption(ShowMaxPeriodOption);
            selectResTypeDialog.ShowLogOptions(ShowLogOption, true);
            selectResTypeDialog.ShowRandomSeed(ShowRandomSeed);
            
            // Log settings are loaded only when the log options are shown; when hidden, the
            // analysis area keeps its own values in Do.
            if (ShowLogOption)
            {
                selectResTypeDialog.LogToFile = _analysisArea.LogToFile;
                selectResTypeDialog.LogPeriods = _analysisArea.LogPeriods;
                selectResTypeDialog.LogSpecies = _analysisArea.LogSpecies;
            }

            foreach (Type type in GetMandatoryResultTypes())
                selectResTypeDialog.ResultControl.DisableType(type, true);

            foreach (Type type in GetExcludedResultTypes())
                selectResTypeDialog.ResultControl.DisableType(type, false);

            // Value results are disabled both when no pricelist was returned and when the
            // pricelist has not been calculated.
            if (pricelist == null || !pricelist.IsPricelistCalculated())
                selectResTypeDialog.ResultControl.DisableType(typeof(ValueData), false);
            return selectResTypeDialog;
        }

        /// <summary>
        /// The returned types always include TreatmentData and include ForestDomainData only when
        /// it is mandatory, with no duplicates: a selection of [StatisticsData] with no mandatory
        /// types gives [StatisticsData, TreatmentData].
        /// </summary>
        private List<Type> getSelectedTypes(SelectResultTypesDialog selectResTypeDialog)
        {
            List<Type> resultTypes = selectResTypeDialog.ResultControl.GetSelectedTypes();

            //always check TreatmentData
            if (!resultTypes.Contains(typeof(TreatmentData)))
                resultTypes.Add(typeof(TreatmentData));

            if (GetMandatoryResultTypes().Contains(typeof(ForestDomainData)) &&
                !resultTypes.Contains(typeof(ForestDomainData)))
                resultTypes.Add(typeof(ForestDomainData));
            return resultTypes;
        }
        #endregion

        /// <summary>
        /// Runs the simulation's deleter in a progress form; only an Abort result shows an error,
        /// so a cancelled delete passes silently.
        /// </summary>
        private static void deleteSimulation(Simulation simulation)
        {
            using (ProgressForm progress = new ProgressForm(simulation.GetDeleter()))
            {
                if (progress.ShowDialog() == DialogResult.Abort)
                {
                    new ErrorDialog(progress.Error, true).ShowDialog();
                }
            }
        }
    }
}
