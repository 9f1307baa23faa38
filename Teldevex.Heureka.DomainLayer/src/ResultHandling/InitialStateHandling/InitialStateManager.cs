/*
 * Holds the initial-state view of the current project: the analysis area, a database wrapper built
 * from it, one shared InitialState for the selected treatment units, and caches of which units
 * already have stored rows. SetProject, and changes to the area's units, year range or database,
 * call reloadInitialState. That method points the shared instance at the current selection and,
 * when auto-generation is enabled and some units lack data, runs the generate command. Existence
 * checks read the unit cache first and query the database only for the remaining units.
 * onInitialStateChanged clears the cached yes/no answer and notifies listeners, while ClearCache
 * empties every cache.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Security;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;

using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;



namespace Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;



[Service]
public class InitialStateManager : ServiceBase
{
    private readonly object _initialStateExistsLock = new();

    private readonly IProjectService _projectService;

    private InitialState _initialState;

    private IProject _project;
    private AnalysisArea _analysisArea;

    /// <summary>
    /// Holds the result of the parameterless InitialStateExists; null means it must be recomputed
    /// on the next call.
    /// </summary>
    private bool? _cachedInitialStateExistsStatus = null;

    /// <summary>
    /// Grows as lookups find units with stored rows. Units found without data are never recorded,
    /// so they are queried again on every check.
    /// </summary>
    private ISet<Guid> _treatmentUnitsWithInitialState;
    private IDictionary<int, ISet<Guid>> _yearsWithInitialState;


    private IList<ForestDomain> _filterDomain = null;


    public IReadOnlyCollection<ForestDomain> FilterDomain
    {
        get
        {
            return _filterDomain == null ? null : new ReadOnlyCollection<ForestDomain>(_filterDomain);
        }
        set
        {
            _filterDomain = value == null ? null : new List<ForestDomain>(value);
            // FilterDomainGuids is rebuilt from the copied list; setting null clears both before
            // listeners are told that the state changed.
            FilterDomainGuids = value == null ? null : new HashSet<Guid>(_filterDomain.Select(d => { return d.Id; }));
            onInitialStateChanged();
        }
    }

    public ISet<Guid> FilterDomainGuids { get; set; }


    public event EventHandler InitialStateChanged;





    public InitialStateManager()
    {
        _treatmentUnitsWithInitialState = new HashSet<Guid>();
        _yearsWithInitialState = new Dictionary<int, ISet<Guid>>();
        // With a null project the area and ResultDb stay null, so the next line leaves
        // _initialState null and no handler is attached.
        SetProject(null);
        _initialState = _analysisArea == null ? null : new InitialState(this, _analysisArea.SelectedTreatmentUnitGuids);
        onInitialStateChanged();
    }

    private bool _silent = false;
    /// <summary>
    /// this() runs first, so _silent is still false during the constructor's SetProject(null); the
    /// flag only affects later reloads.
    /// </summary>
    public InitialStateManager(bool silent) : this()
    {
        _silent = silent;
    }





    public void SetProject(IProject project)
    {
        // Detaching from the previous area first stops a replaced project from triggering reloads
        // on this manager.
        if (_analysisArea != null)
        {
            _analysisArea.PropertyChanged -= analysisAreaPropertyChanged;
        }

        _project = project;
        _analysisArea = _project?.GetItem<AnalysisArea>();

        // When ForestDb is null the first test already succeeds, so ConnectionString is read only
        // when a provider is set. Listeners are notified here, yet a non-null ForestDb still
        // proceeds to the block below.
        if (_analysisArea?.ForestDb?.Provider is null or default(DbProvider) || _analysisArea.ForestDb.ConnectionString.Length == 0)
        {
            onInitialStateChanged();
        }

        // ResultDb is replaced only when both the area database and the project exist; otherwise
        // it keeps its previous value.
        if (_analysisArea?.ForestDb != null && _project != null)
        {
            ResultDb = new InitialStateDb(_analysisArea.ForestDb, _project.ProjectGuid);
            ClearCache();
            reloadInitialState();
        }

        if (_analysisArea != null)
        {
            _analysisArea.PropertyChanged += analysisAreaPropertyChanged;
        }
    }



    public IProject Project { get { return _project; } }

    public AnalysisArea AnalysisArea { get { return _analysisArea; } }




    public static readonly string[] RequiredTables =
        [
            "INITIALSTATE_SITEDATA",
            "INITIALSTATE_FORESTDATA",
            "INITIALSTATE_SPECIESDATA",
            "INITIALSTATE_BIOMASSDATA",
            "INITIALSTATE_DEADWOODDATA",
            "INITIALSTATE_EVENAGEDDATA",
            "INITIALSTATE_CARBONANDNITROGENDATA",
            "INITIALSTATE_RECREATIONDATA",
            "INITIALSTATE_PREDICTIONUNIT"
        ];



    public InitialState InitialStateSimulation()
    {
        // Returns the shared instance that reloadInitialState retargets, so holders see later
        // selection changes. It is null until a reload has run.
        if (ResultDb == null) throw new InvalidOperationException("New initial state cannot be retrieved unless forest database has been set");

        return _initialState;
    }

    public InitialState InitialStateSimulation(IEnumerable<Guid> tUnitGuids)
    {
        if (ResultDb == null) throw new InvalidOperationException("New initial state cannot be retrieved unless forest database has been set");
        // Unlike the parameterless overload, this builds a new instance for the given units that
        // is independent of the shared one.
        return new InitialState(this, tUnitGuids);
    }



    internal InitialStateDb ResultDb { get; private set; }


    internal void onInitialStateChanged()
    {
        _cachedInitialStateExistsStatus = null;
        InitialStateChanged?.Invoke(this, EventArgs.Empty);
    }

    private void analysisAreaPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is AnalysisArea &&
            (e.PropertyName == nameof(AnalysisArea.Areas) || e.PropertyName == nameof(AnalysisArea.MinYear) || e.PropertyName == nameof(AnalysisArea.MaxYear)))
        {
            reloadInitialState();
        }
        else if (sender is AnalysisArea && e.PropertyName == nameof(AnalysisArea.ForestDb))
        {
            // _project is non-null here, because the handler is only attached to an area obtained
            // from _project. A cleared database sets ResultDb to null without a reload or a change
            // event.
            ResultDb = _analysisArea.ForestDb == null ? null : new InitialStateDb(_analysisArea.ForestDb, _project.ProjectGuid);
            ClearCache();

            if (ResultDb != null)
            {
                reloadInitialState();
            }
        }
    }

    private void reloadInitialState()
    {
        _cachedInitialStateExistsStatus = null;
        // Callers reach this only with a non-null _analysisArea. Reusing the existing instance
        // keeps the references handed out by InitialStateSimulation() current.
        if (_initialState == null)
        {
            _initialState = new InitialState(this, _analysisArea.SelectedTreatmentUnitGuids);
        }
        else
        {
            _initialState.TreatmentUnitGuids = _analysisArea.SelectedTreatmentUnitGuids;
        }

        // Generation runs when some selected units have neither stored rows nor zero area. Silent
        // mode runs the command synchronously with rerun set; otherwise it goes through the
        // environment's command manager. Both paths set
        // SkipRemovalAndOnlyGenerateForNewTreatmentUnits.
        if (AppSettingsManager.Settings<PerformanceSettings>().AutoGenerateInitialState && !InitialStateExists(_initialState.TreatmentUnitGuids, true))
        {

            if(_silent)
            {
                new GenerateInitialStateCommand(this, null, show: false, rerun: true)
                { SkipRemovalAndOnlyGenerateForNewTreatmentUnits = true }
                .DoWork();
            }
            else
            {
                generateInitialStateWithDialog();
            }
        }

        // Fires after any generation, so the status cleared at the start is recomputed against the
        // new rows.
        onInitialStateChanged();
    }

    private void generateInitialStateWithDialog()
    {
        Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(
           new GenerateInitialStateCommand(this, null, show: false, rerun: false)
           { SkipRemovalAndOnlyGenerateForNewTreatmentUnits = true });
    }


    public bool InitialStateExists(bool onlySelectedYears =  false)
    {
        if (_analysisArea == null || ResultDb == null)
        {
            return false;
        }

        // The lock makes concurrent callers share one computation. The cached answer ignores
        // onlySelectedYears, so whichever argument computed it is returned until the cache is
        // reset.
        lock (_initialStateExistsLock)
        {
            if (_cachedInitialStateExistsStatus != null)
            {
                return _cachedInitialStateExistsStatus.Value;
            }

            _cachedInitialStateExistsStatus = InitialStateExists(_analysisArea.SelectedTreatmentUnitGuids, onlySelectedYears);
            return _cachedInitialStateExistsStatus.Value;
        }
    }


    internal bool InitialStateExists(bool onlySelectedYears, out ISet<Guid> tUnitsWithInitialState)
    {
        if (_analysisArea == null || ResultDb == null)
        {
            tUnitsWithInitialState = new HashSet<Guid>();
            return false;
        }
        return InitialStateExists(_analysisArea.SelectedTreatmentUnitGuids, onlySelectedYears, out tUnitsWithInitialState);
    }

    internal bool InitialStateExists(IEnumerable<Guid> treatmentUnits, bool onlySelectedYears)
    {
        if (_analysisArea == null || ResultDb == null)
        {
            return false;
        }
        return InitialStateExists(treatmentUnits, onlySelectedYears, out _);
    }


    /// <summary>
    /// Checks if the current initial state exists
    /// </summary>
    /// <returns>True for existence, False if not</returns>
    public bool InitialStateExists(IEnumerable<Guid> treatmentUnitsToSearch, bool onlySelectedYears, out ISet<Guid> tUnitsWithInitialState)
    {
        if (treatmentUnitsToSearch == null)
        {
            throw new ArgumentNullException(nameof(treatmentUnitsToSearch));
        }
        if (_yearsWithInitialState == null)
        {
            throw new Exception("yearsWithInitialState is null");
        }
        if (_treatmentUnitsWithInitialState == null)
        {
            throw new Exception("treatmentUnitsWithInitialState is null");
        }

        // Duplicates in the input collapse here, so totalNumTUnits counts distinct units.
        var tUnitsUnsearched = new HashSet<Guid>(treatmentUnitsToSearch);
        tUnitsWithInitialState = new HashSet<Guid>();
        int totalNumTUnits = tUnitsUnsearched.Count;

        // This is reached after the out set is created, so an unavailable database still yields an
        // empty set and false.
        if (_analysisArea == null || ResultDb == null)
        {
            return false;
        }


        //work though the current cache
        var tUnitsSearchedBefore = new HashSet<Guid>(tUnitsUnsearched);
        tUnitsSearchedBefore.IntersectWith(_treatmentUnitsWithInitialState);
        tUnitsWithInitialState.UnionWith(tUnitsSearchedBefore);
        tUnitsUnsearched.ExceptWith(_treatmentUnitsWithInitialState); // update tUnitsUnsearched to only contain ids not in cache

        //query the database for the remaining treatment unit ids
        var initStateToSearchIn = new InitialState(this, tUnitsUnsearched);
        tUnitsWithInitialState.UnionWith(initStateToSearchIn.TreatmentUnitsWithInitialState());

        //add the new members to the cache
        _treatmentUnitsWithInitialState.UnionWith(tUnitsWithInitialState);


        // Units with no area count toward the total, and removing those already found keeps each
        // unit counted once. Example: search {A,B,C,D} where A is cached, the database finds B,
        // and B and C have no area. That gives 2 found plus {C}, and 3 < 4 returns false; if D
        // also had no area the sum is 4 and it returns true. An empty input returns true.
        var tUnitsWitNoArea = initStateToSearchIn.TreatmentUnitsWithNoArea();
        tUnitsWitNoArea.ExceptWith(tUnitsWithInitialState);

        return tUnitsWithInitialState.Count + tUnitsWitNoArea.Count >= totalNumTUnits;
    }





    /// <summary>
    /// After this call, every existence check queries the database again.
    /// </summary>
    public void ClearCache()
    {
        _treatmentUnitsWithInitialState.Clear();
        _yearsWithInitialState.Clear();
        _cachedInitialStateExistsStatus = null;
    }




    /// <summary>
    /// Deletes all rows in each result table belonging to the current initial state 
    /// </summary>
    internal void DeleteInitialState(IEnumerable<Guid> treatmentUnitGuids)
    {
        // The deletion goes through a fresh InitialState for exactly these units and leaves the
        // shared instance unchanged.
        InitialState initialState = new InitialState(this, treatmentUnitGuids);
        initialState.Delete();
    }
    internal void DeleteInitialState()
    {
        // Requires a project with an analysis area; otherwise _analysisArea is null here.
        InitialState initialState = new InitialState(this, _analysisArea.SelectedTreatmentUnitGuids);
        initialState.Delete();
    }





    internal List<Type> GetResultTypes()
    {
        return InitialState.GetResultTypes();
    }




    private static InitialStateManager _instance = null;

}
