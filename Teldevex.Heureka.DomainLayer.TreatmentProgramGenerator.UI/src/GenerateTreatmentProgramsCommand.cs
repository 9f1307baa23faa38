/*
 * Runs strategic treatment program generation from the UI. It checks that the active project is
 * ready, asks the user for result types and run settings, creates a simulation result in a target
 * database, and then runs the generator on that simulation, showing each long step behind a
 * progress dialog. The constructor takes the analysis area, target database and simulation manager
 * from the active project. Do then runs a chain of checks, any of which can end the command early.
 * The chosen settings are written back to the analysis area, the project is saved before and after
 * generation, and a finally block resets shared caches whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.ErrorHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.Statistics;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI
{
  /// <summary>
  /// Summary description for GenerateTreatmentProgramsCommand.
  /// </summary>
  public class GenerateTreatmentProgramsCommand : CommandBase
  {
    /// <summary>
    /// Result database for the new simulation, taken from the project's result configuration. It
    /// may be replaced by validateTargetDb when it is missing or has an unknown provider.
    /// </summary>
    private DBInfo _targetDb;
    /// <summary>
    /// Optional status-text callback. Each call goes through a null-conditional invoke, so a null
    /// callback just suppresses status messages.
    /// </summary>
    private BaseLayer.UICommands.SetText _updateStatus;
    /// <summary>
    /// Optional handler raised once, just before simulation creation starts. It is skipped when
    /// null.
    /// </summary>
    private EventHandler _showOutputWindow;

    #region Properties
    /// <summary>
    /// Can be null when the project holds no analysis area; ValidateAnalysisArea checks for that
    /// before any other use in Do.
    /// </summary>
    protected AnalysisArea AnalysisArea { get; set; }
    protected SimulationManager SimulationManager { get; set; }

    #endregion
    
    /// <summary>
    /// Captures project state once at construction, so later changes to the active project do not
    /// affect this command instance.
    /// </summary>
    public GenerateTreatmentProgramsCommand(BaseLayer.UICommands.SetText updateStatus, EventHandler showOutputWindow)
    {
      // With no active project there is nothing to read settings from, so construction fails at
      // once instead of failing later in Do.
      BaseLayer.Projects.IProject activeProject = BaseLayer.Services.Service<IProjectService>.Get().ActiveProject;
      if (activeProject == null)
      {
        throw new InvalidOperationException("Cannot generate treatment programs if there is no active project");
      }

      AnalysisArea = (AnalysisArea)activeProject.GetItem(typeof(AnalysisArea));
      
      // A missing result configuration is treated as a configuration error because both the target
      // database and the simulation manager come from it.
      ResultConfiguration resultSettingsHandler = (ResultConfiguration)activeProject.GetItem(typeof(ResultConfiguration));
      if (resultSettingsHandler == null)
      {
        throw new HeurekaConfigurationErrorException("Result database configuration not defined");
      }

      _targetDb = resultSettingsHandler.TargetDb;
      SimulationManager = resultSettingsHandler.SimulationManager;

      _updateStatus = updateStatus;
      _showOutputWindow = showOutputWindow;
    }


    /// <summary>
    /// Runs the checks in a fixed order, each returning early on failure, then the dialog, the
    /// save, simulation creation and generation. Any exception ends in the catch, which reports it,
    /// and the finally block always clears the cached state.
    /// </summary>
    public override void Do()
    {
      // Declared outside the try so the finally block can dispose it. It stays null if a check
      // returns before the dialog is built.
      SelectResultTypesDialog selectResTypeDialog = null;
      try
      {
        if (!ValidateAnalysisArea())
        {
          return;
        }

        if (!ValidateForestDomainTemplate())
        {
          return;
        }

        if (!ValidateClimateScenario())
        {
          return;
        }

        // Two separate flags: a project with no pricelists gets a different message from one whose
        // pricelists are not all calculated.
        bool containsPricelists;
        bool pricelistsCalculated;
        getPricelistValidity(out containsPricelists, out pricelistsCalculated);
        if (!containsPricelists)
        {
          displayNoPricelistMessage();
          return;
        }

        // Reached only after getPricelistValidity has already tried to revalidate, so pricelists
        // that are still uncalculated stop the command.
        if (!pricelistsCalculated)
        {
          DontShowAgainInfoBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_All_pricelists_calculated, UI.Properties.Resources.GenerateTreatmentProgramsCommand_All_pricelists_calculated_caption, "AllPricelistsCalculated", DontShowAgainButtons.OK);
          return;
        }

        // When some control tables lack a valid pricelist, the user is prompted, and a true result
        // from the prompt ends the command here.
        ControlCategory[] controlTablesWithoutValidPricelist;
        if (!DefaultPricelistSetter.ControlTablesHavePricelistsSet(out controlTablesWithoutValidPricelist))
        {
          if (DefaultPricelistSetter.PromptUserToSetDefaultPricelists(controlTablesWithoutValidPricelist))
          {
            return;
          }
        }

        if (!validateTargetDb())
        {
          return;
        }

        // At this point pricelistsCalculated has passed the check above, so the argument governs
        // only the ValueData restriction inside the dialog builder.
        selectResTypeDialog = getSelectResultTypesDialog(pricelistsCalculated);

        if (selectResTypeDialog.ShowDialog() == DialogResult.Cancel)
        {
          return;
        }

        string simulationName = selectResTypeDialog.SimulationName;
        
        // Must run before the save below, so the values the user picked are part of the saved
        // analysis area.
        StoreSettings(selectResTypeDialog);

        // The project is held here so that the save after generation checks the same instance for
        // changes.
        Project project = (Project)SimulationManager.Project;

        // Save project before creating simulation result since TPC may also make changes
        // Save project in order to store added manual prescriptions, search queries and changes in rotation templates
        if (project.IsChanged() && !project.ReadOnly)  // don't save projects set as ReadOnly
        {
          new SaveProjectCommand((Project)SimulationManager.Project).Do();
        }

        // Read before the output window is shown, while the dialog's result control still reflects
        // the user's selection.
        IDictionary<System.Type, IList<ResultProperty>> selectedTypes = selectResTypeDialog.ResultControl.GetSelectedTypesAndResultProperties();
        if (_showOutputWindow != null)
        {
          _showOutputWindow(this, EventArgs.Empty);
        }

        Simulation simulation;
        // Ticks are 100-nanosecond units, so a difference of 600,000,000 ticks prints as 00:01:00
        // in the completion message.
        long startTicks = DateTime.Now.Ticks;
        // The first progress step only creates the simulation in the target database. Generation
        // runs afterwards as a separate operation on the returned simulation.
        SimulationCreatorWorker worker = new SimulationCreatorWorker(SimulationManager,
                                                                     SimulationType.Strategic,
                                                                     selectedTypes,
                                                                     simulationName);
        using (ProgressForm pf = new ProgressForm(worker))
        {
          // Cancelling at this stage returns before any simulation is assigned, so no delete is
          // attempted.
          if (pf.ShowDialog() == DialogResult.Cancel)
          {
            _updateStatus?.Invoke("Treatment Program Generation Cancelled");
            return;
          }

          // A creation error is shown without the flag the generation-stage error dialogs pass,
          // and the command stops.
          if (pf.Error != null)
          {
            ErrorDialog errorDialog = new ErrorDialog(pf.Error, false);
            errorDialog.ShowDialog();
            return;
          }

          simulation = worker.Simulation;
        }

        // A subclass override may return null to end the command once the simulation exists.
        ILongRunningOperation tpWorker = getTreatmentProgramManager(simulation);
        if (tpWorker == null)
        {
          return;
        }

        // The dialog result selects the outcome: Cancel, Abort, or any other result, which is
        // treated as success and reports elapsed time.
        using (ProgressForm pf = new ProgressForm(tpWorker))
        {
          DialogResult dr = pf.ShowDialog();
          switch (dr)
          {
            case DialogResult.Cancel:
              _updateStatus?.Invoke("Treatment Program Generation Cancelled");
              deleteSimulation(simulation); // Evaluation of simulation only make sense after complete optimization
              break;
            // Abort means the operation failed. A pricelist error offers revalidation of every
            // project pricelist; other errors are shown and the simulation is deleted.
            case DialogResult.Abort:
              _updateStatus?.Invoke("Treatment Program Generation Failed");
              if (pf.Error is PricelistException)
              {
                if (MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_Pricelist_error_text, UI.Properties.Resources.GenerateTreatmentProgramsCommand_Pricelist_error_title, MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                  // Update needed pricelists
                  foreach (Pricelist pricelist in SimulationManager.Project.GetItems(typeof(Pricelist)).Cast<Pricelist>().ToList())
                  {
                    // Revalidates each pricelist in turn. The list is materialised first with
                    // ToList, so the iteration does not enumerate the project's items live while
                    // the command runs.
                    new ValidatePricelistCommand(pricelist).Do();
                  }
                }
              }
              else
              {
                ErrorDialog errorDialog = new ErrorDialog(pf.Error, true);
                errorDialog.ShowDialog();

                // Delete simulation if it failed
                deleteSimulation(simulation);
              }
              break;
            default:
              long stopTicks = DateTime.Now.Ticks;
              _updateStatus?.Invoke("Treatment Program Generation Completed, time elapsed: " + (new TimeSpan(stopTicks - startTicks)).ToString());
              break;
          }
        }

        // Save project in order to store added manual prescriptions and search queries and changes in rotation templates
        if (project.IsChanged() && !project.ReadOnly) // don't save read only projects
        {
          new SaveProjectCommand((Project)SimulationManager.Project).Do();
        }
      }
      catch (Exception ex)
      {
        // Catches failures from any step above, including the constructor-derived state being
        // used, and reports them through both the status callback and an error dialog.
        _updateStatus?.Invoke("Treatment Program Generation Failed");
        ErrorDialog errorDialog = new ErrorDialog(ex, true);
        errorDialog.ShowDialog();
      }
      finally
      {
        // Runs on every exit path, including early returns, so the user result definition and the
        // cached period handlers never carry over to the next command.
        UserResultData.SetDefinition(UserResultDefinition.Empty());
        PeriodHandler.ClearCachedPeriodHandlers();
        selectResTypeDialog?.Dispose();
      }
    }


    /// <summary>
    /// Copies run settings from the dialog into the analysis area. It is virtual so subclasses can
    /// store more or different fields.
    /// </summary>
    protected virtual void StoreSettings(SelectResultTypesDialog selectResTypeDialog)
    {
      AnalysisArea.PlanningHorizon = selectResTypeDialog.MaxPeriods;
      AnalysisArea.MaxNumPrograms = selectResTypeDialog.MaxNumPrograms;
      AnalysisArea.DiscountRate = selectResTypeDialog.DiscountRate;
      AnalysisArea.PeriodMidth = selectResTypeDialog.PeriodMidth;
      AnalysisArea.UseTreatmentProposals = selectResTypeDialog.UseTreatmentProposals;
      AnalysisArea.RandomSeedPickedByUser = selectResTypeDialog.RandomSeed;
      AnalysisArea.NumMonteCarloSimulations = selectResTypeDialog.MonteCarloSimulations;
    }

    /// <summary>
    /// Factory for the generation step. Subclasses can substitute another long-running operation or
    /// return null to stop Do.
    /// </summary>
    protected virtual ILongRunningOperation getTreatmentProgramManager(Simulation simulation)
    {
      return new TreatmentProgramManager(SimulationManager.Project, AnalysisArea, simulation);
    }
    
    /// <summary>
    /// gets the containsPricelists and pricelistsCalculated status
    /// </summary>
    private void getPricelistValidity(out bool containsPricelists, out bool pricelistsCalculated)
    {
      // Both flags start false, so with no active project the caller sees "no pricelists" and
      // shows that message.
      containsPricelists = false;
      pricelistsCalculated = false;
      BaseLayer.Projects.IProject activeProject = BaseLayer.Services.Service<IProjectService>.Get().ActiveProject;
      if (activeProject == null)
      {
        return;
      }

      // The sequence is lazy, so each foreach below asks the project's items afresh through the
      // cast.
      IEnumerable<Pricelist> coll = activeProject.GetItems(typeof(Pricelist)).Cast<Pricelist>();
      bool pricelistCalculated = true;
      foreach (Pricelist pricelist in coll)
      {
        containsPricelists = true;

        // Logical AND over every pricelist: with three pricelists where one is uncalculated, the
        // result is false. The initial true applies only when at least one pricelist exists.
        pricelistCalculated &= pricelist.IsPricelistCalculated();
      }

      if (containsPricelists)
      {
        pricelistsCalculated = pricelistCalculated;
        if (!pricelistsCalculated)
        {
          // A command built with a null pricelist is run once to recalculate, then every pricelist
          // is checked again. If all are now calculated, the earlier false is overturned to true.
          ValidatePricelistCommand vcp = new ValidatePricelistCommand(null);
          vcp.Do();
          //everytime ValidatePricelistCommand.Do is called it removes the Pricelist from the activeProject
          //and adds it again... so it doesn't help to refetch the pricelis from activeProject and re-use coll
          bool pricelistCalculated2 = true;
          foreach (Pricelist pricelist in coll)
          {
            pricelistCalculated2 &= pricelist.IsPricelistCalculated();
          }
          if (pricelistCalculated2)
          {
            pricelistsCalculated = true;
          }
        }
      }
    }


    /// <summary>
    /// Shown when the project has no pricelists at all, which stops generation in Do.
    /// </summary>
    private void displayNoPricelistMessage()
    {
      string message = string.Format(UI.Properties.Resources.GenerateTreatmentProgramsCommand_continueWithoutPricelist);
      string caption = System.Windows.Forms.Application.ProductName;

      MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }


    /// <summary>
    /// Checks, in order: an analysis area exists, it has areas, the selected areas contain
    /// treatment units, some of them have productive area, and the year range is not reversed. Each
    /// check shows its own message.
    /// </summary>
    protected virtual bool ValidateAnalysisArea()
    {
      if (AnalysisArea == null)
      {
        MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_No_project,
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return false;
      }

      if (!AnalysisArea.HasAreas())
      {
        MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_No_areas,
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return false;
      }

      // The message for zero units depends on inventory years: with inventory years present, units
      // exist but none match the selection; without them, no units exist.
      if (AnalysisArea.TreatmentUnitCountInSelectedAreas == 0)
      {
        if (AnalysisArea.HasInventoryYears)
        {
          MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_No_treatmentunits_found,
            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else
        {
          MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_No_treatmentunits_exists,
            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        return false;
      }

      if (AnalysisArea.SelectedTreatmentUnitsWithProductiveArea == 0)
      {
        MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_No_productive_treatmentunits,
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

        return false;
      }

      // max cannot be lesser than min, using simple validation because DigitBoxInt has min/max in property and not accessible
      if (AnalysisArea.MinYear > AnalysisArea.MaxYear)
      {
        // MinYear equal to MaxYear passes this check; only a strictly larger minimum is rejected.
        MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_Min_Year,
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Requires a valid active forest domain template. The all-excluded case only warns and still
    /// returns true, so generation continues.
    /// </summary>
    protected virtual bool ValidateForestDomainTemplate()
    {
      // The template is looked up by the item name "Active" in the active project, with the flag
      // passed as true.
      ForestDomainTemplate activeTemplate = ProjectItemLoader<ForestDomainTemplate>.FindItem(BaseLayer.Services.Service<IProjectService>.Get().ActiveProject, "Active", true);

      if (activeTemplate == null)
      {
        MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_No_active_template,
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

        return false;
      }
      if (!activeTemplate.IsValid())
      {
        MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_Invalid_template,
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

        return false;
      }

      // All returns true on an empty collection, so a template with no forest domains also
      // triggers this warning.
      if (activeTemplate.ForestDomains.All(fd => fd.Excluded))
      {
        MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_AllExcluded,
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }

      return true;
    }

    /// <summary>
    /// A climate scenario is required only when the default control category's climate table has
    /// climate response turned on. Otherwise the check passes.
    /// </summary>
    protected virtual bool ValidateClimateScenario()
    {
      // Reads the climate table from the default control category of the simulation manager's
      // project, passing true to the table lookup.
      ClimateModelControlTable ccm = (ClimateModelControlTable)ControlCategory.GetDefault(SimulationManager.Project, ControlCategoryType.ControlCategory).GetControlTable(typeof(ClimateModelControlTable), true);
      if ((ccm != null) && ccm.ApplyClimateResponse)
      {
        if (ccm.ClimateScenario == null)
        {
          MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_No_climate_scenario,
            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

          return false;
        }
        if (!ccm.ClimateScenario.IsValid())
        {
          MessageBox.Show(UI.Properties.Resources.GenerateTreatmentProgramsCommand_Climate_scenario_doesnt_exist,
            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Returns false only when the user cancels the database selection. An existing target with a
    /// known provider passes without any prompt.
    /// </summary>
    private bool validateTargetDb()
    {
      if ((_targetDb == null) || (_targetDb.Provider == DbProvider.Unknown))
      {
        SelectDbDialog dlg = new SelectDbDialog { Write = true, DatabaseType = DatabaseType.ResultDb};
        // The dialog is told which tables the simulation manager needs, so the chosen database can
        // be checked for them.
        dlg.SetRequiredTables(true, SimulationManager.RequiredTables);

        if (dlg.ShowDialog() != DialogResult.OK)
        {
          return false;
        }
        // The new connection is built from the provider and connection string picked in the
        // dialog.
        _targetDb = new DBInfo(DatabaseType.ResultDb, dlg.ConnectionProvider, dlg.ConnectionString);

        // The choice is written back to the result configuration, so later runs reuse it and skip
        // the prompt.
        ResultConfiguration resultSettingsHandler = (ResultConfiguration)SimulationManager.Project.GetItem(typeof(ResultConfiguration));
        if (resultSettingsHandler != null)
        {
          resultSettingsHandler.TargetDb = _targetDb;
        }
      }
      return true;
    }

    /// <summary>
    /// Builds the settings dialog pre-filled from the analysis area. Result types are limited to
    /// initial and treatment results, and the type tree is built after the property filter and
    /// variables are set up.
    /// </summary>
    protected virtual SelectResultTypesDialog getSelectResultTypesDialog(bool pricelistCalculated)
    {
      SelectResultTypesDialog dlg = new SelectResultTypesDialog("StrategicTPG");
      dlg.ResultControl.Mode = ResultControl.SelectionMode.Types;
      dlg.ResultControl.Properties = ResultCollection.AllowedProperties.Default;
      dlg.ResultControl.Types = ResultCollection.AllowedTypes.InitialResults | ResultCollection.AllowedTypes.TreatmentResults;

      dlg.MaxPeriods = AnalysisArea.PlanningHorizon;
      dlg.MaxNumPrograms = AnalysisArea.MaxNumPrograms;
      dlg.DiscountRate = AnalysisArea.DiscountRate;
      dlg.PeriodMidth = AnalysisArea.PeriodMidth;
      dlg.UseTreatmentProposals = AnalysisArea.UseTreatmentProposals;
      dlg.RandomSeed = AnalysisArea.RandomSeedPickedByUser;

      // Set before the tree is built so that mandatory properties are enforced in the selection.
      dlg.ResultControl.AbideMandatoryProperty = true;

      dlg.ResultControl.AddPropertyFilter(typeof(StatisticsData)); // To add treecount
      dlg.ResultControl.ResultVariables.Populate();
      dlg.ResultControl.BuildTree();

      dlg.ShowSimulationNameOption(true); // Name of TPG instead of simulation
      dlg.ShowDiscountRateOption(true);
      dlg.ShowPeriodMidthOptions(true);
      dlg.ShowRandomSeed(true);

      dlg.LogToFile = AnalysisArea.LogToFile;
      dlg.LogPeriods = AnalysisArea.LogPeriods;
      dlg.LogSpecies = AnalysisArea.LogSpecies;

      dlg.Title = UI.Properties.Resources.StrategicTPG_Dialog_Title;
      // Mandatory result types from the generator are disabled with the flag true, while ValueData
      // below uses false. Both calls go to the same DisableType method.
      foreach (System.Type type in TreatmentProgramGenerator.MandatoryResultTypes)
      {
        dlg.ResultControl.DisableType(type, true);
      }

      // Value results depend on calculated pricelists, so ValueData is restricted when they are
      // not calculated.
      if (!pricelistCalculated)
      {
        dlg.ResultControl.DisableType(typeof(ValueData), false);
      }

      return dlg;
    }

    /// <summary>
    /// Removes a simulation behind a progress dialog. It is used when generation is cancelled or
    /// fails with a non-pricelist error.
    /// </summary>
    private static void deleteSimulation(Simulation simulation)
    {
      using (ProgressForm pf = new ProgressForm(simulation.GetDeleter()))
      {
        // Only an Abort result reports an error. A cancelled delete ends silently.
        if (pf.ShowDialog() == DialogResult.Abort)
        {
          ErrorDialog errorDialog = new ErrorDialog(pf.Error, true);
          errorDialog.ShowDialog();
        }
      }
    }
  }

}
