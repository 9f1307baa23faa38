/*
 * Tracks the model of the active project and builds new optimization models with a default layout
 * of sets, a decision variable, parameters, a net present value objective and an area constraint.
 * Activate subscribes to project service events, and Deactivate removes the same handlers. A
 * change of active project runs setProject and then loadModel, which moves the automatic command
 * registration to the new Model and raises ModelChanged. Before a project closes, the user is
 * asked about unsaved optimization results and then about unsaved model changes. Stored
 * optimization headers are read through the project's SimulationManager, and an empty result
 * stands in when there is none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.ErrorHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
  [Service]
  public class ModelManager : ServiceBase,
    IOptimizationService,
    IService,
    IResultManager
  {
    /// <summary>
    /// Results held until the user saves them; SaveOptimizationResultsInteractive sets this to null
    /// after the prompt unless the user cancels.
    /// </summary>
    public IList<Optimization> UnsavedOptimizationResult;
    /// <summary>
    /// Used by createModelFileName, so "Default" becomes DefaultPath combined with "Default.Hops".
    /// </summary>
    internal static readonly string ModelExtension = "Hops";
    /// <summary>Occurs when history changes.</summary>
    public event EventHandler HistoryChanged = (sender, e) => { };
    /// <summary>
    /// Created only in Activate and only when the program is not a regional application; otherwise
    /// it stays null.
    /// </summary>
    private SolverManager _solverManager;
    private IProjectService _projectService;
    private IEnvironmentService _environmentService;
    /// <summary>
    /// Replaced by setProject; _projectModel and _model below are refreshed from it by loadModel.
    /// </summary>
    private IProject _project;
    private ProjectModel _projectModel;
    private Model _model;
    /// <summary>
    /// Raised by notifyResultChanged; it is a separate field from the public ResultChanged event.
    /// </summary>
    private event EventHandler<EventArgs> _onResultChanged;

    private event EventHandler _modelChanged;

    public ModelManager()
    {

    }

    /// <summary>
    /// Re-raises SerializeManager&lt;Model&gt;.HistoryChanged with this manager as the sender;
    /// Activate subscribes it and Deactivate removes it.
    /// </summary>
    private void ModelManager_HistoryChanged(object sender, EventArgs e)
    {
      if (HistoryChanged != null)
        HistoryChanged(this, e);
    }

    public override string Name => "Optimization Models";

    /// <summary>Occurs when model changes.</summary>
    public event EventHandler ModelChanged
    {
      add => _modelChanged += value;
      remove => _modelChanged -= value;
    }

    /// <summary>
    /// The store is fetched from the configuration singleton on every access, not cached.
    /// </summary>
    public static ConfigurationStore Configuration => Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("Optimization Settings");

    /// <summary>Gets the solver manager.</summary>
    /// <value>The solver manager.</value>
    public SolverManager SolverManager => _solverManager;

    /// <summary>Gets the recent models.</summary>
    public IList<string> RecentModels => SerializeManager<Model>.GetHistory();

    /// <summary>Gets the compiled model directory.</summary>
    public string CompiledModelDirectory => _projectService.ActiveProject == null ? null : ModelManager.GetCompiledModelDirectory(_projectService.ActiveProject);

    /// <summary>Gets the compiled model directory for the given project</summary>
    public static string GetCompiledModelDirectory(IProject project)
    {
      // An empty or whitespace setting, including a missing one that defaults to empty, falls back
      // to a "ModelsTemp" folder beside the project file; a project file in folder D gives
      // D\ModelsTemp.
      string tempPath = ModelManager.Configuration.GetString("TempFilesLocation", string.Empty);
      if (string.IsNullOrWhiteSpace(tempPath))
        return Path.Combine(Path.GetDirectoryName(project.FileName), "ModelsTemp");
      return tempPath;
    }

    private string createModelFileName(string modelName) => Path.Combine(this.DefaultPath, modelName + "." + ModelExtension);

    /// <summary>
    /// Returns a ProjectModel only when Default.Hops exists in DefaultPath, and returns null on
    /// HeurekaIOErrorException, so creating a project goes on without a model item.
    /// </summary>
    private ProjectModel CreateDefaultModel(IProject project)
    {
      string filename = createModelFileName("Default");
      if (!File.Exists(filename))
        return null;
      try
      {
        return new ProjectModel(project) {
          Filename = filename
        };
      }
      catch (HeurekaIOErrorException ex)
      {
        return null;
      }
    }

    /// <summary>
    /// Picks the first free name "Model N", counting from 1; if Model 1 and Model 2 exist, the file
    /// becomes Model 3. Sets are added first because the variables, parameters and constraint use
    /// their DefaultIndex letters, and parameters come before SumNPV because it needs npvParameter.
    /// </summary>
    internal void CreateDefaultIOptimizationModel(Model model)
    {
      createModelFolders();
      int counter = 1;
      string modelName = "Model " + (counter++).ToString();
      DatabaseSet tUnits;
      DatabaseSet alt;
      DatabaseSet periods;
      DatabaseSet treatments;
      while (File.Exists(createModelFileName(modelName)))
        modelName = "Model " + (counter++).ToString();
      model.FileName = createModelFileName(modelName);
      addDefaultSets(model, out tUnits, out periods, out treatments, out alt);
      addDefaultDecisionVariables(model, tUnits, alt);
      HeurekaParameter npvParameter;
      addDefaultParameters(model, tUnits, alt, periods, treatments, out npvParameter);
      addSumNetPresentValueAccountingVariable(model, tUnits.DefaultIndex, alt.DefaultIndex, npvParameter);
      addDefaultConstraintAreaPerTreatmentUnit(model, tUnits.DefaultIndex, alt.DefaultIndex);
    }

    /// <summary>
    /// Builds the objective. With the default indices i and j the definition reads "sum &lt;i,j&gt;
    /// in TreatmentUnits*Alternatives with altIncluded[i,j] == 1 do" followed by " area[i] *
    /// npv[i,j] * x[i,j] ;", so only included pairs count.
    /// </summary>
    private void addSumNetPresentValueAccountingVariable(Model model, string tuIndex, string altIndex, HeurekaParameter npv)
    {
      Variable v = new Variable("SumNPV", model);
      v.RangeType = Range.All;
      v.Description = string.Format("Total net present value");
      StringBuilder varDef = new StringBuilder();
      varDef.AppendLine(string.Format("sum <{0},{1}> in TreatmentUnits*Alternatives with altIncluded[{0},{1}] == 1 do", tuIndex, altIndex)).AppendLine(string.Format(" area[{2}] * {0}[{2},{3}] * x[{2},{3}] ;", npv.Name, v.Name, tuIndex, altIndex));
      v.Definition.Definition = varDef.ToString();
      v.Objective = true;
      model.Variables.Add(v);
    }

    /// <summary>
    /// The 0 to 1 bounds and the AreaPerTrmtUnit constraint together make the included x values of
    /// each treatment unit add up to exactly 1.
    /// </summary>
    private void addDefaultDecisionVariables(Model model, DatabaseSet tUnits, DatabaseSet alt)
    {
      Variable v = new Variable("x", model);
      v.Description = "Decision variable";
      v.RangeType = Range.Custom;
      v.LowerBound = 0.0;
      v.UpperBound = 1.0;
      v.Sets.Add(tUnits.DefaultIndex);
      v.Sets.Add(alt.DefaultIndex);
      v.SpecialName = "HeurekaDecisionVariable";
      model.Variables.Add(v);
    }

    /// <summary>
    /// For each treatment unit i, the x values over its included alternatives j must sum to 1.
    /// </summary>
    private void addDefaultConstraintAreaPerTreatmentUnit(Model model, string tuIndex, string altIndex)
    {
      ConstraintHeureka c = new ConstraintHeureka("AreaPerTrmtUnit");
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(string.Format("forall <{0}> in treatmentUnits do", tuIndex)).AppendLine(string.Format(" sum <{1}> in alternatives with altIncluded[{0},{1}] == 1: x[{0},{1}] == 1;", tuIndex, altIndex));
      c.Definition.Definition = sb.ToString();
      model.Constraints.Add(c);
    }

    /// <summary>
    /// Creates the four result-backed sets with the index letters i, j, p and k and adds them to
    /// the model. The SpecialName values are the keys AddAltIncluded and AddSetAside search for.
    /// The sets are returned through out parameters so the caller can reuse their DefaultIndex.
    /// </summary>
    private void addDefaultSets(
      Model model,
      out DatabaseSet tUnits,
      out DatabaseSet periods,
      out DatabaseSet treatments,
      out DatabaseSet alt)
    {
      alt = new HeurekaResultSet("Alternatives", "j", HeurekaResultSet.HeurekaSetType.Alternatives);
      alt.Description = "The alternatives for each treatment unit";
      alt.ColumnDataType = typeof (int).ToString();
      alt.ColumnName = "RESULT.ALTERNATIVENO";
      alt.DataMode = DataMode.SpannedInteger;
      alt.DataType = DataType.Integer;
      alt.SpanFrom = 1;
      alt.SpecialName = "Alternatives";
      tUnits = new HeurekaResultSet("TreatmentUnits", "i", HeurekaResultSet.HeurekaSetType.TreatmentUnits);
      tUnits.Description = "The treatment units in the generated programs";
      tUnits.ColumnDataType = typeof (Guid).ToString();
      tUnits.ColumnName = "RESULT.TREATMENTUNITGUID";
      tUnits.DataMode = DataMode.SpannedInteger;
      tUnits.DataType = DataType.Integer;
      tUnits.SpecialName = "TreatmentUnits";
      periods = new HeurekaResultSet("Periods", "p", HeurekaResultSet.HeurekaSetType.Periods);
      periods.Description = "The set of time periods";
      periods.ColumnDataType = typeof (int).ToString();
      periods.ColumnName = "RESULT.PERIOD";
      periods.DataMode = DataMode.SpannedInteger;
      periods.DataType = DataType.Integer;
      alt.SpanFrom = 0;
      periods.SpecialName = "Periods";
      treatments = new HeurekaResultSet("Treatments", "k", HeurekaResultSet.HeurekaSetType.Rows);
      treatments.Description = "The treatments in each period";
      treatments.ColumnDataType = typeof (int).ToString();
      treatments.ColumnName = "RESULT_TREATMENTDATA.ROWNO";
      treatments.DataMode = DataMode.SpannedInteger;
      treatments.DataType = DataType.Integer;
      treatments.SpecialName = "Rows";
      model.Sets.Add((Set) tUnits);
      model.Sets.Add((Set) alt);
      model.Sets.Add((Set) periods);
      model.Sets.Add((Set) treatments);
    }

    private void addDefaultParameters(
      Model model,
      DatabaseSet tUnits,
      DatabaseSet alt,
      DatabaseSet periods,
      DatabaseSet rowNo,
      out HeurekaParameter npvParameter)
    {
      // Each parameter is bound by reflection to a property of a result type and indexed by the
      // set indices passed in.
      ResultProperty resultProperty1 = new ResultProperty(typeof (TreatmentData).GetProperty("Treatment"), TreatmentUnitResultType.Treatment);
      new HeurekaParameter(model, resultProperty1, "treatment", "Treatment", "Type of treatment applied", true, 0, false, 0, indices: new string[2]
      {
        tUnits.DefaultIndex,
        alt.DefaultIndex
      });
      // Must run after addDefaultSets, because both methods look up sets by SpecialName and throw
      // when a set is missing.
      this.AddAltIncluded(model);
      this.AddSetAside(model);
      ResultProperty rp1 = new ResultProperty(typeof (AlternativeSummaryData).GetProperty("NetPresentValue"), TreatmentUnitResultType.Treatment);
      npvParameter = new HeurekaParameter(model, rp1, "npv", "Net present value", "Net present value (per ha)", false, 0, false, 0, indices: new string[2]
      {
        tUnits.DefaultIndex,
        alt.DefaultIndex
      });
      // Indexed by treatment unit only; it appears as area[i] in the SumNPV definition.
      ResultProperty rp2 = new ResultProperty(typeof (TreatmentUnit).GetProperty("AdjustedAreaFactor"), TreatmentUnitResultType.Treatment);
      new HeurekaParameter(model, rp2, "area", "area (ha)", "Area of the treatment unit (ha)", false, 0, false, 0, indices: new string[1]
      {
        tUnits.DefaultIndex
      });
    }

    /// <summary>
    /// Returns an existing HeurekaParameter bound to AlternativeSummaryData.Included if the model
    /// has one, so calling it twice adds nothing. Otherwise it needs the TreatmentUnits and
    /// Alternatives sets and creates altIncluded, indexed by both.
    /// </summary>
    public HeurekaParameter AddAltIncluded(Model model)
    {
      PropertyInfo includedProp = typeof (AlternativeSummaryData).GetProperty("Included");
      HeurekaParameter altIncluded = (HeurekaParameter) model.Parameters.FirstOrDefault<ParameterBase>((Func<ParameterBase, bool>) (p =>
      {
        if (!(p is HeurekaParameter heurekaParameter))
          return false;
        return heurekaParameter.ResultProperty.Property == includedProp;
      }));
      if (altIncluded != null)
        return altIncluded;
      Set tUnits = model.Sets.Find("SpecialName", (object) "TreatmentUnits");
      if (tUnits == null)
        throw new Exception("Couldn't find set for 'TreatmentUnits'");
      Set alt = model.Sets.Find("SpecialName", (object) "Alternatives");
      if (alt == null)
        throw new Exception("Couldn't find set for 'Alternatives'");
      ResultProperty rp2 = new ResultProperty(includedProp, TreatmentUnitResultType.Treatment);
      return new HeurekaParameter(model, rp2, "altIncluded", "Alternative Included", "Indicates if the alternative is included", true, 0.0, true, 0, indices: new string[2]
      {
        tUnits.DefaultIndex,
        alt.DefaultIndex
      });
    }

    /// <summary>
    /// Same lookup-or-create pattern for TreatmentUnit.IsSetAside; it needs only the TreatmentUnits
    /// set, and the new parameter is indexed by treatment unit alone.
    /// </summary>
    public HeurekaParameter AddSetAside(Model model)
    {
      PropertyInfo setAsideProperty = typeof (TreatmentUnit).GetProperty("IsSetAside");
      HeurekaParameter setAside = (HeurekaParameter) model.Parameters.FirstOrDefault<ParameterBase>((Func<ParameterBase, bool>) (p =>
      {
        if (!(p is HeurekaParameter heurekaParameter))
          return false;
        return heurekaParameter.ResultProperty.Property == setAsideProperty;
      }));
      if (setAside != null)
        return setAside;
      Set tUnits = model.Sets.Find("SpecialName", (object) "TreatmentUnits");
      if (tUnits == null)
        throw new Exception("Couldn't find set for 'TreatmentUnits'");
      ResultProperty rp2 = new ResultProperty(setAsideProperty, TreatmentUnitResultType.Treatment);
      return new HeurekaParameter(model, rp2, "setAside", "Is Set Aside", "Indicates if treatment unit (and alternative) is a partial set aside for nature conservation.", true, 0, false, 0, indices: new string[1]
      {
        tUnits.DefaultIndex
      });
    }

    private void createModelFolders()
    {
      // Directory.CreateDirectory also creates missing parent folders.
      if (Directory.Exists(this.DefaultPath))
        return;
      Directory.CreateDirectory(this.DefaultPath);
    }

    public string GetDefaultModelFolder() => this.DefaultPath;

    public Model ActiveModel => this._model;

    internal ProjectModel ProjectModel => this._projectModel;

    internal IProject Project => this._project;

    /// <summary>
    /// Null when there is no project or the project has no ResultConfiguration item; the result
    /// methods below treat null as having no stored results.
    /// </summary>
    internal SimulationManager SimulationManager
    {
      get
      {
        if (this._project == null)
          return null;
        return this._project.GetItem(typeof (ResultConfiguration)) is ResultConfiguration resultConfiguration ? resultConfiguration.SimulationManager : null;
      }
    }

    /// <summary>
    /// Copies the template models into DefaultPath. Any exception is written to the "General"
    /// output pane and not rethrown, so activation goes on without the templates.
    /// </summary>
    private void copyDefaultModelFiles()
    {
      string destination = "";
      string source = "";
      try
      {
        destination = this.DefaultPath;
        source = Path.Combine(System.Windows.Forms.Application.StartupPath, Resources.PathModels);
        DirectoryInfo sourceDir = new DirectoryInfo(source);
        if (!sourceDir.Exists)
          sourceDir = new DirectoryInfo(source.Replace(System.Windows.Forms.Application.StartupPath + "\\", ""));
        foreach (FileInfo file in sourceDir.GetFiles())
        {
          string destinationPath = Path.Combine(destination, file.Name);
          // && binds tighter than ||: a file is copied when the destination is missing, or when it
          // is older than the template and not read-only. A newer or read-only destination is
          // kept.
          if (!File.Exists(destinationPath) || File.GetLastWriteTime(destinationPath) < file.LastWriteTime && !new FileInfo(destinationPath).IsReadOnly)
            File.Copy(file.FullName, destinationPath, true);
        }
      }
      catch (Exception ex)
      {
        this._environmentService.OutputWindow.GetPane("General").OutputString("Could not copy default templates from {0} to {1}, reason: {2}", source, destination, ex.Message);
      }
    }

    private void notifyResultChanged()
    {
      if (this._onResultChanged == null)
        return;
      EventArgs e = new EventArgs();
      this._onResultChanged(this, e);
    }

    /// <summary>
    /// Adds the default model to a new project only when Default.Hops exists.
    /// </summary>
    private void projectCreated(object sender, ProjectEventArgs e)
    {
      if (e.Project == null)
        return;
      ProjectModel ro = this.CreateDefaultModel(e.Project);
      if (ro == null)
        return;
      e.Project.AddItem((IProjectItem) ro);
    }

    /// <summary>
    /// The close is cancelled when the user cancels one of the save prompts in
    /// CancelCloseOfCurrentModel.
    /// </summary>
    private void projectClosing(object sender, CancelEventArgs e) => e.Cancel = this.CancelCloseOfCurrentModel();

    /// <summary>
    /// The handler is removed from the old project first, so it no longer triggers reloads.
    /// loadModel runs even for a null project, which clears the active model.
    /// </summary>
    private void setProject(IProject project)
    {
      if (this._project != null)
        this._project.PropertyChanged -= new PropertyChangedEventHandler(this._project_PropertyChanged);
      this._project = project;
      this.loadModel();
      if (this._project == null)
        return;
      this._project.PropertyChanged += new PropertyChangedEventHandler(this._project_PropertyChanged);
    }

    /// <summary>
    /// Only changes to "Items" reload, such as the item added by projectCreated.
    /// </summary>
    private void _project_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!(sender is IProject project) || !(e.PropertyName == "Items"))
        return;
      this.loadModel();
    }

    private void _projectService_ActiveProjectChanged(object sender, EventArgs e) => this.setProject(this._projectService.ActiveProject);

    /// <summary>
    /// Does nothing when the same Model instance is already active. Otherwise it unregisters the
    /// old model from the command manager, registers the new one and then raises ModelChanged.
    /// </summary>
    private void loadModel()
    {
      this._projectModel = this._project == null ? null : (ProjectModel) this._project.GetItem(typeof (ProjectModel));
      Model model = this._projectModel == null ? null : this._projectModel.Model;
      if (model == this._model)
        return;
      if (this._model != null)
        this._environmentService.CommandManager.RemoveAutomaticCommand(this._model);
      this._model = model;
      if (this._model != null)
        this._environmentService.CommandManager.AddAutomaticCommand(this._model);
      if (this._modelChanged == null)
        return;
      this._modelChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns false only on Cancel. Yes saves the results and No discards them; in both cases the
    /// results are cleared. When saving is not possible there is no prompt, true is returned and
    /// the list is kept.
    /// </summary>
    public bool SaveOptimizationResultsInteractive()
    {
      if (SaveResultsCommand.SaveResultsPossible(this._model, this.UnsavedOptimizationResult))
      {
        switch (MessageBox.Show("The model has unsaved results, do you want to save them?", System.Windows.Forms.Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
        {
          case DialogResult.Cancel:
            return false;
          case DialogResult.Yes:
            new SaveResultsCommand(this._model, this.UnsavedOptimizationResult).Do();
            break;
        }
        this.UnsavedOptimizationResult = (IList<Optimization>) null;
      }
      return true;
    }

    /// <summary>
    /// Returns true to stop the close. Unsaved results are handled before unsaved model changes,
    /// and a model with no changes needs no prompt.
    /// </summary>
    internal bool CancelCloseOfCurrentModel()
    {
      Model model = this.ActiveModel;
      if (model == null)
        return false;
      if (!this.SaveOptimizationResultsInteractive())
        return true;
      if (!model.IsChanged())
        return false;
      DialogResult answer = MessageBox.Show(Resources.ModelManager_saveModel, System.Windows.Forms.Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
      if (answer == DialogResult.Cancel)
        return true;
      if (answer == DialogResult.Yes)
      {
        // The first save is tried with the flag false. After a failure it is repeated with the
        // flag true until a save succeeds or the user cancels, and a cancel stops the close.
        SaveModelCommand command = new SaveModelCommand(this.Project, this.ProjectModel, false);
        command.Do();
        bool failed = command.Failed;
        while (failed)
        {
          command = new SaveModelCommand(this.Project, this.ProjectModel, true);
          command.Do();
          if (command.Cancelled)
            return true;
          failed = command.Failed;
        }
      }
      return false;
    }

    /// <summary>
    /// Project events are subscribed only when the project service is loaded, but the environment
    /// service is always fetched. Folders, templates and the solver manager are set up only outside
    /// regional applications.
    /// </summary>
    public override void Activate()
    {
      base.Activate();
      if (ServiceManager.Instance.IsServiceLoaded<IProjectService>())
      {
        this._projectService = Service<IProjectService>.Get();
        this._projectService.ProjectCreated += new EventHandler<ProjectEventArgs>(this.projectCreated);
        this._projectService.ActiveProjectClosing += new CancelEventHandler(this.projectClosing);
        this._projectService.ActiveProjectChanged += new EventHandler(this._projectService_ActiveProjectChanged);
      }
      SerializeManager<Model>.HistoryChanged += new EventHandler(this.ModelManager_HistoryChanged);
      this._environmentService = Service<IEnvironmentService>.Get();
      bool initializeFolders = !ProgramBase.IsRegionalApplication();
      try
      {
        if (initializeFolders)
        {
          this.createModelFolders();
          this.copyDefaultModelFiles();
          this._solverManager = new SolverManager();
        }
      }
      catch (Exception ex)
      {
        // The inner exception is passed on, or the exception itself when it has none.
        throw new HeurekaConfigurationErrorException("Could not initialize ModelManager", ex.InnerException ?? ex);
      }
    }

    /// <summary>
    /// Detaches the same handlers Activate attached; a new delegate for the same target and method
    /// compares equal, so removal works.
    /// </summary>
    public override void Deactivate()
    {
      base.Deactivate();
      if (this._projectService != null)
      {
        this._projectService.ProjectCreated -= new EventHandler<ProjectEventArgs>(this.projectCreated);
        this._projectService.ActiveProjectClosing -= new CancelEventHandler(this.projectClosing);
        this._projectService.ActiveProjectChanged -= new EventHandler(this._projectService_ActiveProjectChanged);
      }
      SerializeManager<Model>.HistoryChanged -= new EventHandler(this.ModelManager_HistoryChanged);
    }

    /// <summary>An event that is raised when a result has changed.</summary>
    public event EventHandler<ResultChangedEventArgs> ResultChanged;

    /// <summary>
    /// Copies the optimization headers into a List&lt;IResultHeader&gt;; a null list gives null,
    /// and a missing SimulationManager gives an empty list.
    /// </summary>
    public List<IResultHeader> GetHeaders()
    {
      IList<IOptimization> results = this.GetOptimizationHeaders();
      if (results == null)
        return (List<IResultHeader>) null;
      List<IResultHeader> iresults = new List<IResultHeader>();
      foreach (IResultHeader result in (IEnumerable<IOptimization>) results)
        iresults.Add(result);
      return iresults;
    }

    public List<IResultHeader> GetHeaders(SimulationType simulationType)
    {
      IList<IOptimization> results = this.GetOptimizationHeaders(simulationType);
      if (results == null)
        return (List<IResultHeader>) null;
      List<IResultHeader> iresults = new List<IResultHeader>();
      foreach (IResultHeader result in (IEnumerable<IOptimization>) results)
        iresults.Add(result);
      return iresults;
    }

    /// <summary>
    /// Gets the identifiers of the stored optimizations.
    /// </summary>
    public IList<IOptimization> GetOptimizationHeaders()
    {
      // An empty array stands for "no results" when no SimulationManager is available, so callers
      // get an empty list instead of null.
      if (this.SimulationManager == null)
        return (IList<IOptimization>) new IOptimization[0];
      return this.SimulationManager.GetOptimizations();
    }

    /// <summary>
    /// Gets the identifiers of the rows with the specified simulation type. Will return null if the simulation type
    /// has no rows stored.
    /// </summary>
    /// <param name="simulationType">Type of the simulation.</param>
    public IList<IOptimization> GetOptimizationHeaders(SimulationType simulationType)
    {
      if (this.SimulationManager == null)
        return (IList<IOptimization>) new IOptimization[0];
      return this.SimulationManager.GetOptimizations(simulationType);
    }

    /// <summary>
    /// Does nothing when the project has no SimulationManager.
    /// </summary>
    public void DeleteResult(IResultHeader optimization)
    {
      if (this.SimulationManager == null)
        return;
      this.SimulationManager.DeleteOptimization(optimization);
    }
  }
}
