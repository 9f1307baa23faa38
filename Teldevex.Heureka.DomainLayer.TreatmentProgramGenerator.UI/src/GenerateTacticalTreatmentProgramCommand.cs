/*
 * Generates tactical treatment programs for the open project from a user command. The constructor
 * captures the analysis area and the result database from the project. Do then runs a chain of
 * checks: project, active forest domain template, calculated price lists, target database and a
 * generated final-felling price list. After those checks it shows the settings dialog, saves the
 * project and creates a new simulation in a progress form. It then builds a
 * TacticalTreatmentProgramManager either from harvested units of an existing optimization or from
 * the selected areas, and runs it. Cancelled or aborted runs delete the simulation again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.Statistics;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.Properties;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI
{
    /// <summary>
    /// Command to generate tactical treatment programs
    /// </summary>
    public class GenerateTacticalTreatmentProgramCommand : CommandBase
    {
        /// <summary>
        /// May be null; the constructor does not reject a missing analysis area, and Do checks for
        /// it before anything else runs.
        /// </summary>
        private readonly AnalysisArea _analysisArea;
        /// <summary>
        /// Not readonly because Do replaces it when the configured result database is missing or
        /// has an unknown provider.
        /// </summary>
        private DBInfo _targetDb;
        private readonly SimulationManager _simulationManager;
        /// <summary>
        /// Optional status-text callback; every use is guarded by a null check.
        /// </summary>
        private readonly SetText _updateStatus;
        /// <summary>
        /// Optional callback raised just before the tactical generation runs, with this command as
        /// sender.
        /// </summary>
        private readonly EventHandler _showOutputWindow;

        /// <summary>
        /// Creates a generator command for the provided project
        /// </summary>
        /// <param name="simulationManager">Simulation manager containing project information</param>
        /// <param name="updateStatus">Method to update the gui status text, or null</param>
        /// <param name="showOutputWindow">Show output window, or null</param>
        /// <exception cref="ArgumentNullException">If simulationManager parameter is null</exception>   
        /// <exception cref="ArgumentException">If the project of simulationManager is null</exception>   
        /// <exception cref="HeurekaConfigurationErrorException">Result database configuration not defined</exception>
        public GenerateTacticalTreatmentProgramCommand(SimulationManager simulationManager, SetText updateStatus, EventHandler showOutputWindow)
        {
            // Validation order matters: the project is dereferenced right below, so the manager
            // and its project are checked first.
            if (simulationManager == null)
                throw new ArgumentNullException("SimulationManager");

            if (simulationManager.Project == null)
                throw new ArgumentException("Project cannot be null", "SimulationManager");

            // The cast yields null when the project has no AnalysisArea item; Do reports that case
            // to the user instead of throwing here.
            _analysisArea = (AnalysisArea)simulationManager.Project.GetItem(typeof(AnalysisArea));

            // A missing result configuration is the only project item that makes construction
            // fail.
            ResultConfiguration resultConfiguration = (ResultConfiguration)simulationManager.Project.GetItem(typeof(ResultConfiguration));
            if (resultConfiguration == null)
                throw new HeurekaConfigurationErrorException("Result database configuration not defined");

            _targetDb = resultConfiguration.TargetDb;
            _simulationManager = simulationManager;
            _updateStatus = updateStatus;
            _showOutputWindow = showOutputWindow;
        }


        /// <summary>
        /// Generates the tactical treatment program
        /// </summary>           
        public override void Do()
        {
            // Declared outside the try so the finally block can dispose the dialog on every exit
            // path, including early returns.
            TacticalPlanningSettings settings = null;
            try
            {
                if (_analysisArea == null)
                {
                    MessageBox.Show("No project opened", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // Looks up the forest domain template registered under "Active"; without a valid
                // one, generation stops with a warning.
                ForestDomainTemplate forestDomain = ProjectItemLoader<ForestDomainTemplate>.FindItem(_simulationManager.Project, "Active", true);
                if (forestDomain == null)
                {
                    MessageBox.Show("No active forest domain template.\\r\\nSelect a template and try again.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (!forestDomain.IsValid())
                {
                    MessageBox.Show("Active forest domain template is not valid.\\r\\nSee forest domain builder for more information.\\r\\nCorrect the errors and try again.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                bool containsPricelists;
                bool pricelistsCalculated;
                // Returns false also when the project has no price lists at all, so this check
                // stops generation in that case too.
                getPricelistValidity(out containsPricelists, out pricelistsCalculated);
                if (!pricelistsCalculated)
                {
                    // The key "AllPricelistsCalculated" lets the user suppress this box for later
                    // runs.
                    DontShowAgainInfoBox.Show(Resources.GenerateTreatmentProgramsCommand_All_pricelists_calculated,
                                              Resources.GenerateTreatmentProgramsCommand_All_pricelists_calculated_caption,
                                              "AllPricelistsCalculated", DontShowAgainButtons.OK);
                    return;
                }

                // With no usable result database, the user picks one that must be writable and
                // contain the simulation tables. Cancelling the dialog ends the command.
                if (_targetDb == null || _targetDb.Provider == DbProvider.Unknown)
                {
                    SelectDbDialog dialog = new SelectDbDialog {Write = true};
                    dialog.SetRequiredTables(true, SimulationManager.RequiredTables);
                    dialog.DatabaseType = DatabaseType.ResultDb;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        _targetDb = new DBInfo(DatabaseType.ResultDb, dialog.ConnectionProvider, dialog.ConnectionString);
                        // The chosen database is written back to the project's
                        // ResultConfiguration, so the save further down keeps it.
                        ResultConfiguration resultConfiguration = (ResultConfiguration) _simulationManager.Project.GetItem(typeof(ResultConfiguration));
                        if (resultConfiguration != null)
                        {
                            resultConfiguration.TargetDb = _targetDb;
                        }
                    }
                    else
                        return;
                }

                // Se if pricelist has been generated
                if (ControlCategory.GetDefault(_simulationManager.Project, ControlCategoryType.ControlCategory).GetPricelist(TreatmentType.FinalFelling, false) == null)
                {
                    MessageBox.Show("No pricelist generated. Generate pricelist before generating tactical treatmentprograms", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }


                // The result tree is configured for multiple properties, with initial and
                // treatment results and statistics data filtered. The variables are populated
                // before BuildTree, and LoadSettings runs after the tree exists.
                settings = new TacticalPlanningSettings();
                settings.ResultControl.Mode = ResultControl.SelectionMode.MultipleProperties;
                settings.ResultControl.Properties = default(ResultCollection.AllowedProperties);
                settings.ResultControl.Types = ResultCollection.AllowedTypes.InitialResults | ResultCollection.AllowedTypes.TreatmentResults;
                settings.ResultControl.AddPropertyFilter(typeof(StatisticsData));
                settings.ResultControl.AbideMandatoryProperty = true;

                settings.ResultControl.ResultVariables.Populate();
                settings.ResultControl.BuildTree(null, null, null);
                settings.LoadSettings(_analysisArea);
                // Mandatory result types and ForestDomainData are disabled in the tree after
                // LoadSettings, so saved settings are applied first.
                foreach (Type type in TreatmentProgramGenerator.MandatoryResultTypes)
                {
                    settings.ResultControl.DisableType(type, true);
                }
                settings.ResultControl.DisableType(typeof(ForestDomainData), true);

                if (settings.ShowDialog() == DialogResult.Cancel)
                    return;

                // The dialog values are copied into the analysis area before the save below, so
                // they persist with the project.
                _analysisArea.DiscountRate = settings.DiscountRate;
                _analysisArea.TacticalNumPeriods = settings.NbTacticalPeriods;
                _analysisArea.TacticalPeriodLength = settings.PeriodLengthTactical;
                _analysisArea.AdditionalPeriods = settings.NbAdditionalResultPeriods;
                _analysisArea.TacticalPeriodMidth = settings.PeriodMiddle;
                _analysisArea.TacticalIncludeEmptyProgram = settings.IncludeEmptyProgram;

                Teldevex.Heureka.DomainLayer.ProjectHandling.Project project = (Teldevex.Heureka.DomainLayer.ProjectHandling.Project) _simulationManager.Project;
                // Saves only when something changed and the project is writable. Creating the
                // simulation then starts from the saved state.
                if (project.IsChanged() && !project.ReadOnly)
                    new SaveProjectCommand((Teldevex.Heureka.DomainLayer.ProjectHandling.Project)_simulationManager.Project).Do();

                List<Type> selectedTypes = settings.ResultControl.GetSelectedTypes();
                IDictionary<Type, IList<ResultProperty>> selectedData = settings.ResultControl.GetSelectedTypesAndResultProperties();

                if (!selectedTypes.Contains(typeof(GrowthData)))
                    selectedTypes.Add(typeof(GrowthData));
                if (!selectedTypes.Contains(typeof(ForestDomainData)))
                    selectedTypes.Add(typeof(ForestDomainData));

                IOptimization optimization = settings.Optimization;
                int periodLength = settings.PeriodLengthTactical;
                int nPeriods = settings.NbTacticalPeriods;
                int additionalPeriods = settings.NbAdditionalResultPeriods;
                bool periodMidPoint = settings.PeriodMiddle;

                // Creates the simulation for the selected result data in a progress form. When it
                // is cancelled or fails, nothing has been created yet, so the method just returns.
                SimulationCreatorWorker creator = new SimulationCreatorWorker(_simulationManager, SimulationType.Tactical, selectedData, settings.SimulationName);
                using (ProgressForm progressForm = new ProgressForm(creator))
                {
                    if (progressForm.ShowDialog() == DialogResult.Cancel)
                    {
                        if (_updateStatus != null)
                            _updateStatus("Treatment Program Generation Cancelled");
                        return;
                    }
                    if (progressForm.Error != null)
                    {
                        new ErrorDialog(progressForm.Error, false).ShowDialog();
                        return;
                    }
                }
                // Releasing the creator keeps only the created simulation reachable for the rest
                // of this long method.
                Simulation simulation = creator.Simulation;
                creator = null;

                TacticalTreatmentProgramManager tacticalManager;
                // With an optimization chosen in the dialog, the programs are built from that
                // optimization's harvested treatment units. Otherwise they are built from the
                // treatment units of the selected areas.
                if (optimization != null)
                {
                    bool middle = _simulationManager.SimulationStartedWithPeriodMidth(optimization);
                    int nyears = nPeriods * periodLength;
                    // Counts the five-year steps that cover the tactical span, rounding up, plus
                    // one when the optimization's simulation started at period midpoints. For
                    // example, 3 periods of 4 years gives 12 years: 2 + 1 = 3, or 4 with
                    // midpoints, and the call receives that count minus one.
                    int nrOfInterestingSavedYears = nyears / 5 + (nyears % 5 > 0?1:0) + (middle?1:0);
                    IDictionary<Guid, double[]> harvested = _simulationManager.GetHarvestedTreatmentUnits(optimization, nrOfInterestingSavedYears - 1);

                    if (!harvested.Any())
                    {
                        ShowNoHarvestedMessage();
                        return;
                    }

                    IDictionary<Guid, ICollection<TreatmentUnitAlternative>> treatmentsPerAlternative = null;
                    IDictionary<Guid, TreatmentUnitAlternative> firstAlternativeWithoutTacticalTreatment = null;
                    ICollection<TreatmentUnitAlternative> alternatives = optimization.GetAlternatives();
                    // If the reader is not a SimulationReader, both per-unit dictionaries stay
                    // null and are passed to the manager as null.
                    SimulationReader reader = optimization.Simulation.GetResultReader() as SimulationReader;
                    bool forceTacticalTreatmentTo5YearPeriod = settings.ForceTreatmentTo5YearPeriod;
                    bool savedStandsMixedInTacticalData = false;
                    if (reader != null)
                    {
                        // The out flag reports whether saved stands are mixed into the tactical
                        // data. It is forwarded to the manager unchanged.
                        treatmentsPerAlternative = reader.GetSimulationTreatments(alternatives, out savedStandsMixedInTacticalData);
                        if (treatmentsPerAlternative.Count == 0)
                        {
                            ShowNoTreatmentDataMessage();
                            return;
                        }
                        // The tactical horizon in years, for example 3 periods of 5 years gives
                        // 15, limits which treatments disqualify an alternative.
                        firstAlternativeWithoutTacticalTreatment = getBestAlternativeWithoutTacticalTreatment(optimization.Simulation, nPeriods * periodLength);
                    }
                    tacticalManager = new TacticalTreatmentProgramManager(_simulationManager.Project, _analysisArea, nPeriods, additionalPeriods, periodLength, periodMidPoint,
                                                                          simulation, harvested, treatmentsPerAlternative, firstAlternativeWithoutTacticalTreatment, optimization.Simulation.PeriodMidPoint,
                                                                          forceTacticalTreatmentTo5YearPeriod, optimization.Simulation.NoOfPlanningPeriods, savedStandsMixedInTacticalData);
                    tacticalManager.GenerateEmptyProgram = _analysisArea.TacticalIncludeEmptyProgram;

                }
                else
                {
                    // The area-based path checks three levels in turn: selected areas, treatment
                    // units counted in them, and selected treatment unit infos.
                    if(!_analysisArea.HasAreas())
                    {
                        MessageBox.Show("No areas selected for treatment program generation", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    if (_analysisArea.TreatmentUnitCountInSelectedAreas == 0)
                    {
                        // When inventory years are set, the message points to a likely year-range
                        // filter as the reason for the empty result.
                        if (_analysisArea.HasInventoryYears)
                        {
                            MessageBox.Show("No treatmentunits found for selected areas.\\r\\n\\r\\nCheck that first and last inventory year has correct values.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        MessageBox.Show("No treatmentunits exists for selected areas", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    if (!_analysisArea.Areas.SelectMany(a => a.SelectedTreatmentUnitInfos).Any())
                    {
                        ShowNoDataMessage();
                        return;
                    }

                    tacticalManager = new TacticalTreatmentProgramManager(_simulationManager.Project, _analysisArea, nPeriods, additionalPeriods, periodLength, periodMidPoint,
                                                                          simulation);
                    tacticalManager.GenerateEmptyProgram = _analysisArea.TacticalIncludeEmptyProgram;
                }

                // Raised just before the long generation run, so its output can be followed while
                // it runs.
                if (_showOutputWindow != null)
                    _showOutputWindow(this, EventArgs.Empty);

                using (ProgressForm progressForm = new ProgressForm(tacticalManager))
                {
                    DialogResult dialogResult = progressForm.ShowDialog();
                    // Cancel and Abort both delete the simulation created above, so no partial
                    // result stays in the database. Any other result counts as completed.
                    if (dialogResult == DialogResult.Cancel)
                    {
                        if (_updateStatus != null)
                            _updateStatus("Tactical Treatment Program Generation Cancelled");
                        deleteSimulation(simulation);
                    }
                    else if (dialogResult == DialogResult.Abort)
                    {
                        if (_updateStatus != null)
                            _updateStatus("Tactical Treatment Program Generation Aborted");
                        // The true argument here differs from the creator error dialog, which
                        // passes false.
                        new ErrorDialog(progressForm.Error, true).ShowDialog();
                        deleteSimulation(simulation);
                    }
                    else if (_updateStatus!= null)
                        _updateStatus("Tactical Treatment Program Generation Completed");
                }
                tacticalManager = null;

                // Saves a second time to keep project changes made during generation.
                if (project.IsChanged() && !project.ReadOnly)
                    new SaveProjectCommand((Teldevex.Heureka.DomainLayer.ProjectHandling.Project)_simulationManager.Project).Do();
            }
            catch (Exception e)
            {
                // Any exception from the steps above ends here with a status text and an error
                // dialog; the exception is not rethrown.
                if (_updateStatus != null)
                    _updateStatus("Tactical Treatment Program Generation Failed");
                new ErrorDialog(e, true).ShowDialog();
            }
            finally
            {
                // Runs on every exit, including early returns, so cached period handlers never
                // outlive a run and the settings dialog is always disposed.
                PeriodHandler.ClearCachedPeriodHandlers();
                settings?.Dispose();
            }
        }

        /// <summary>
        /// Maps each treatment unit to the lowest-numbered alternative that has no treatment
        /// matching the bit mask before tacticalYears. The SQL orders rows by AlternativeNo, and
        /// only the first row per unit is kept. For example, if a unit has qualifying alternatives
        /// 2 and 5, it maps to 2. Units without such an alternative are absent from the result.
        /// </summary>
        private IDictionary<Guid, TreatmentUnitAlternative> getBestAlternativeWithoutTacticalTreatment(Simulation simulation, double tacticalYears)
        {
            Dictionary<Guid, TreatmentUnitAlternative> ret = new Dictionary<Guid, TreatmentUnitAlternative>();
            string queryTactical =
                $@"select distinct TreatmentUnitGuid, AlternativeNo from SimulationTreatments as T where SimulationGuid = '{simulation.SimulationGuid}' and AlternativeNo not in 
                    (select AlternativeNo from SimulationTreatments where SimulationGuid = '{simulation.SimulationGuid}' and TreatmentUnitGuid = T.TreatmentUnitGuid and Year < {tacticalYears} and(Treatment & {12} > 0)) 
                    order by AlternativeNo";
            ResultReader reader = simulation.GetResultReader();
            foreach (DataRow row in reader.GetDataTable(queryTactical).Rows)
            {
                // The casts assume the columns arrive as Guid and int. A different database type
                // throws, and the exception surfaces in Do's catch.
                Guid id = (Guid)row["TreatmentUnitGuid"];
                int alternativeNo = (int) row["AlternativeNo"];
                // Keeping the first row per unit relies on the query's ascending AlternativeNo
                // order.
                if (!ret.ContainsKey(id))
                    ret[id] = new TreatmentUnitAlternative(id, alternativeNo, 1);
            }

            ((SimulationReader)reader).GetSimulationTreatments(ret.Values, out _);
            return ret;
        }

        /// <summary>
        /// Checks every Pricelist item of the active project from the project service, not of the
        /// simulation manager's project. With no project or no price lists, both outputs stay
        /// false.
        /// </summary>
        private void getPricelistValidity(out bool containsPricelists, out bool pricelistsCalculated)
        {
            containsPricelists = false;
            pricelistsCalculated = false;
            IProject project = Service<IProjectService>.Get().ActiveProject;
            if (project == null)
                return;

            IEnumerable<Pricelist> pricelists = project.GetItems(typeof(Pricelist)).Cast<Pricelist>();
            // Starts true and is ANDed with each list, so a single uncalculated list makes the
            // result false.
            bool calculated = true;
            foreach (Pricelist pricelist in pricelists)
            {
                containsPricelists = true;
                calculated &= pricelist.IsPricelistCalculated();
            }

            if (containsPricelists)
            {
                pricelistsCalculated = calculated;
                if (!pricelistsCalculated)
                {
                    // When any list is uncalculated, a validation command runs once. The lists are
                    // then checked again, and the result becomes true only if all are calculated
                    // afterwards.
                    new ValidatePricelistCommand(null).Do();
                    bool recalculated = true;
                    foreach (Pricelist pricelist in pricelists)
                    {
                        recalculated &= pricelist.IsPricelistCalculated();
                    }
                    if (recalculated)
                        pricelistsCalculated = true;
                }
            }
        }

        private static void ShowNoDataMessage()
        {
            MessageBox.Show(Resources.NoDataMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private static void ShowNoHarvestedMessage()
        {
            MessageBox.Show(Resources.NoHarvestMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private static void ShowNoTreatmentDataMessage()
        {
            MessageBox.Show(Resources.NoTreatmentDataMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Runs the simulation's deleter in a progress form and shows an error dialog only when the
        /// deletion is aborted. Cancelling the deletion stays silent.
        /// </summary>
        private static void deleteSimulation(Simulation simulation)
        {
            using (ProgressForm progressForm = new ProgressForm(simulation.GetDeleter()))
            {
                if (progressForm.ShowDialog() == DialogResult.Abort)
                    new ErrorDialog(progressForm.Error, true).ShowDialog();
            }
        }
    }
}
