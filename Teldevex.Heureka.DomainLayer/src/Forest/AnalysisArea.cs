/*
 * The project item that holds the forest database of a project, the areas picked from it (with
 * the treatment units selected in each) and the settings of an analysis: planning horizon, extra
 * result periods, discount rate, random seeds, Monte Carlo runs, logging and the tactical and
 * optimization settings. Setting ForestDb checks that the database has the forest tables and
 * drops the areas picked from the previous one. Adding or removing areas raises AreaChanged and a
 * change of Areas; between BeginInit and EndInit the notifications wait for EndInit. The random
 * seed helpers give every model the seed of the active project's analysis area, or the seed a
 * Monte Carlo run was given on its thread and in the tasks it starts, plus the model's own salt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.UI;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// The forest data of a project: its forest database, the areas and treatment units analysed,
    /// and the settings of simulations and treatment programs.
    /// </summary>
    [Description("Forest"), Serializable]
    [ProjectItemEditor(typeof(AnalysisAreaControl))]
    public class AnalysisArea : UndoablePropertyChangedBase, ISerializable, IProjectItem
    {
        private const int VERSION = 1;

        /// <summary>
        /// Seeds given to Monte Carlo threads; a thread given one, and the tasks and threads it
        /// starts (the treatment program generator's parallel units), use it instead of the
        /// project's.
        /// </summary>
        private static readonly AsyncLocal<int?> _randomSeedPerThread = new AsyncLocal<int?>();

        private string _name = "Default";
        private Guid _guid = Guid.NewGuid();
        private DBInfo _forestDb;
        private bool? _forestDbValid;
        private ForestManager _forestManager;
        private AreaCollection _areas = new AreaCollection();
        /// <summary>
        /// The areas and selected units read from a saved project, placed in Areas when the forest
        /// database is first asked for them.
        /// </summary>
        private IDictionary<Guid, IList<Guid>> _pendingSelection;
        private bool _areasChangedWhileInitializing;

        private int _planningHorizon = 20;
        private int _additionalPeriods;
        private double _discountRate = 0.025;
        private bool _periodMidth = true;
        private int _maxNumPrograms = 10;
        private bool _useTreatmentProposals;
        private bool _logToFile;
        private IList<int> _logPeriods = new List<int>();
        private ISet<SpeciesGroupCode> _logSpecies = new HashSet<SpeciesGroupCode>();
        private int _numMonteCarloSimulations = 1;
        private int _randomSeed;
        private int _randomSeedPickedByUser;
        private int _assignmentRandomSeed;
        private int _assignmentRandomSeedPickedByUser;
        private int? _referenceYear;
        private int _tacticalNumPeriods = 3;
        private int _tacticalPeriodLength = 1;
        private bool _tacticalPeriodMidth;
        private bool _tacticalIncludeEmptyProgram;
        private bool _optimizationRoundToInteger;
        private double _optimizationAbsoluteMipGap;
        private double _optimizationRelativeMipGap = 0.0001;
        private int _optimizationTimeLimit = 3600;
        private bool _optimizationMipIsRelative = true;

        public AnalysisArea()
        {
            Changed = true;
        }

        private AnalysisArea(SerializationInfo info, StreamingContext context)
        {
            using (var reader = SerializationReader.GetReader(info))
            {
                reader.ReadInt32(); // version
                _name = reader.ReadString();
                _guid = reader.ReadGuid();
                _forestDb = (DBInfo)reader.ReadObject();
                _planningHorizon = reader.ReadInt32();
                _additionalPeriods = reader.ReadInt32();
                _discountRate = reader.ReadDouble();
                _periodMidth = reader.ReadBoolean();
                _maxNumPrograms = reader.ReadInt32();
                _useTreatmentProposals = reader.ReadBoolean();
                _logToFile = reader.ReadBoolean();
                _logPeriods = reader.ReadList<int>().ToList();
                _logSpecies = new HashSet<SpeciesGroupCode>(reader.ReadList<int>().Select(s => (SpeciesGroupCode)s));
                _numMonteCarloSimulations = reader.ReadInt32();
                _randomSeed = reader.ReadInt32();
                _randomSeedPickedByUser = reader.ReadInt32();
                _assignmentRandomSeed = reader.ReadInt32();
                _assignmentRandomSeedPickedByUser = reader.ReadInt32();
                _referenceYear = reader.ReadBoolean() ? reader.ReadInt32() : (int?)null;
                _tacticalNumPeriods = reader.ReadInt32();
                _tacticalPeriodLength = reader.ReadInt32();
                _tacticalPeriodMidth = reader.ReadBoolean();
                _tacticalIncludeEmptyProgram = reader.ReadBoolean();
                _optimizationRoundToInteger = reader.ReadBoolean();
                _optimizationAbsoluteMipGap = reader.ReadDouble();
                _optimizationRelativeMipGap = reader.ReadDouble();
                _optimizationTimeLimit = reader.ReadInt32();
                _optimizationMipIsRelative = reader.ReadBoolean();
                _pendingSelection = new Dictionary<Guid, IList<Guid>>();
                int areaCount = reader.ReadInt32();
                for (int i = 0; i < areaCount; i++)
                {
                    _pendingSelection[reader.ReadGuid()] = reader.ReadList<Guid>();
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write(VERSION);
                writer.Write(_name);
                writer.Write(_guid);
                writer.WriteObject(_forestDb);
                writer.Write(_planningHorizon);
                writer.Write(_additionalPeriods);
                writer.Write(_discountRate);
                writer.Write(_periodMidth);
                writer.Write(_maxNumPrograms);
                writer.Write(_useTreatmentProposals);
                writer.Write(_logToFile);
                writer.Write(_logPeriods.ToList());
                writer.Write(_logSpecies.Select(s => (int)s).ToList());
                writer.Write(_numMonteCarloSimulations);
                writer.Write(_randomSeed);
                writer.Write(_randomSeedPickedByUser);
                writer.Write(_assignmentRandomSeed);
                writer.Write(_assignmentRandomSeedPickedByUser);
                writer.Write(_referenceYear.HasValue);
                if (_referenceYear.HasValue)
                {
                    writer.Write(_referenceYear.Value);
                }
                writer.Write(_tacticalNumPeriods);
                writer.Write(_tacticalPeriodLength);
                writer.Write(_tacticalPeriodMidth);
                writer.Write(_tacticalIncludeEmptyProgram);
                writer.Write(_optimizationRoundToInteger);
                writer.Write(_optimizationAbsoluteMipGap);
                writer.Write(_optimizationRelativeMipGap);
                writer.Write(_optimizationTimeLimit);
                writer.Write(_optimizationMipIsRelative);
                var selection = _pendingSelection ?? _areas.ToDictionary(a => a.AreaGuid, a => (IList<Guid>)a.SelectedTreatmentUnitGuids.ToList());
                writer.Write(selection.Count);
                foreach (var area in selection)
                {
                    writer.Write(area.Key);
                    writer.Write(area.Value.ToList());
                }
                writer.AddToInfo(info);
            }
        }

        #region IProjectItem

        public string Name
        {
            get { return _name; }
            set
            {
                if (ChangeProperty(ref _name, value))
                {
                    onItemChanged();
                }
            }
        }

        [Browsable(false)]
        public Guid Guid => _guid;

        public event EventHandler ItemChanged;

        public bool IsChanged() => Changed;

        public void SetSaved() => Changed = false;

        public void ProjectLoaded(IProject project)
        {
        }

        private void onItemChanged()
        {
            Changed = true;
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Forest database

        /// <summary>
        /// The forest database the areas are read from.
        /// </summary>
        public DBInfo ForestDb
        {
            get { return _forestDb; }
            set
            {
                if (_forestDb == value || (_forestDb != null && value != null && _forestDb.Provider == value.Provider
                                           && _forestDb.ConnectionString == value.ConnectionString))
                {
                    return;
                }
                var old = _forestDb;
                ReadWriteLock.EnterWriteLock();
                try
                {
                    _forestDb = value;
                    _forestDbValid = null;
                    _forestManager = null;
                    _pendingSelection = null;
                    _areas.Clear();
                }
                finally
                {
                    ReadWriteLock.ExitWriteLock();
                }
                NotifyPropertyChanged(old, value, nameof(ForestDb));
                onAreasChanged(null, ListChangedType.Reset);
                onItemChanged();
            }
        }

        /// <summary>
        /// True when the forest database can be opened and holds every table of
        /// ForestManager.RequiredTables.
        /// </summary>
        [Browsable(false)]
        public bool ForestDbValid
        {
            get
            {
                if (_forestDbValid == null)
                {
                    _forestDbValid = _forestDb != null && ForestManager.IsValidForestDb(_forestDb);
                }
                return _forestDbValid.Value;
            }
        }

        /// <summary>
        /// The reader of the forest database, made once per database.
        /// </summary>
        public ForestManager GetForestManager()
        {
            if (_forestDb == null)
            {
                throw new InvalidOperationException("The project has no forest database.");
            }
            return _forestManager ??= new ForestManager(_forestDb);
        }

        public AreaCollection GetRootAreas() => GetForestManager().GetRootAreas(MaxPeriods);

        /// <summary>
        /// The user defined column names of the stand register of the selected treatment units,
        /// UserDefined1 to UserDefined10 (null where a column has no alias); null when no selected
        /// unit has a stand object.
        /// </summary>
        public string[] GetStandRegisterColumnAlias()
        {
            var tUnit = SelectedTreatmentUnits.FirstOrDefault(t => t.StandObjectData != null);
            return tUnit == null ? null : StandRegisterColumnAlias.GetAliasesFromDb(ForestDb, tUnit.TreatmentUnitGuid);
        }

        /// <summary>
        /// Reloads the areas from the forest database, keeping those that still exist and their
        /// selections.
        /// </summary>
        public void Refresh()
        {
            if (_forestDb == null)
            {
                return;
            }
            var selection = _pendingSelection ?? _areas.ToDictionary(a => a.AreaGuid, a => (IList<Guid>)a.SelectedTreatmentUnitGuids.ToList());
            ReadWriteLock.EnterWriteLock();
            try
            {
                _forestManager = null;
                _forestDbValid = null;
                _areas.Clear();
                _pendingSelection = selection;
            }
            finally
            {
                ReadWriteLock.ExitWriteLock();
            }
            loadPendingSelection();
            onAreasChanged(null, ListChangedType.Reset);
        }

        /// <summary>
        /// Places the areas read from a saved project, and their selected units, in Areas.
        /// </summary>
        private void loadPendingSelection()
        {
            var pending = _pendingSelection;
            if (pending == null || _forestDb == null)
            {
                return;
            }
            _pendingSelection = null;
            if (pending.Count == 0)
            {
                return;
            }
            var forestManager = GetForestManager();
            foreach (var kvp in pending)
            {
                var area = forestManager.GetArea(kvp.Key, MaxPeriods);
                if (area == null)
                {
                    continue;
                }
                foreach (var tUnitGuid in kvp.Value)
                {
                    area.SelectTreatmentUnit(tUnitGuid);
                }
                _areas.Add(area);
            }
        }

        #endregion

        #region Areas

        /// <summary>
        /// Raised for each area added to or removed from Areas.
        /// </summary>
        public event EventHandler<ItemChangedEventArgs<Area>> AreaChanged;

        /// <summary>
        /// The areas analysed, each with its selected treatment units.
        /// </summary>
        [Browsable(false)]
        public AreaCollection Areas
        {
            get
            {
                if (_pendingSelection != null)
                {
                    loadPendingSelection();
                }
                return _areas;
            }
        }

        [Browsable(false)]
        public int AreaCount => Areas.Count;

        public bool HasAreas() => Areas.Count > 0;

        public bool ContainsArea(Area area) => area != null && Areas.ContainsId(area.AreaGuid);

        public void AddArea(Area area)
        {
            if (area == null)
            {
                throw new ArgumentNullException(nameof(area));
            }
            if (ContainsArea(area))
            {
                return;
            }
            ReadWriteLock.EnterWriteLock();
            try
            {
                _areas.Add(area);
            }
            finally
            {
                ReadWriteLock.ExitWriteLock();
            }
            area.PropertyChanged += area_PropertyChanged;
            onAreasChanged(area, ListChangedType.ItemAdded);
        }

        public void AddAreas(IEnumerable<Area> areas)
        {
            foreach (var area in areas)
            {
                AddArea(area);
            }
        }

        public void RemoveArea(Area area)
        {
            Area existing = Areas.FirstOrDefault(a => a.AreaGuid == area.AreaGuid);
            if (existing == null)
            {
                return;
            }
            ReadWriteLock.EnterWriteLock();
            try
            {
                _areas.Remove(existing);
            }
            finally
            {
                ReadWriteLock.ExitWriteLock();
            }
            existing.PropertyChanged -= area_PropertyChanged;
            onAreasChanged(existing, ListChangedType.ItemDeleted);
        }

        public void RemoveAreas(IEnumerable<Area> areas)
        {
            foreach (var area in areas.ToList())
            {
                RemoveArea(area);
            }
        }

        private void area_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onAreasChanged(sender as Area, ListChangedType.ItemChanged);
        }

        /// <summary>
        /// Between BeginInit and EndInit only notes that Areas changed; EndInit raises the change
        /// once.
        /// </summary>
        private void onAreasChanged(Area area, ListChangedType changeType)
        {
            if (Initializing)
            {
                _areasChangedWhileInitializing = true;
                return;
            }
            if (area != null)
            {
                AreaChanged?.Invoke(this, new ItemChangedEventArgs<Area>(area, changeType));
            }
            NotifyPropertyChanged(nameof(Areas));
            onItemChanged();
        }

        protected override void EndInitialize()
        {
            base.EndInitialize();
            if (_areasChangedWhileInitializing)
            {
                _areasChangedWhileInitializing = false;
                onAreasChanged(null, ListChangedType.Reset);
            }
        }

        /// <summary>
        /// A copy with the same database and settings but no areas.
        /// </summary>
        public AnalysisArea CloneWithoutSelection()
        {
            var clone = (AnalysisArea)MemberwiseClone();
            clone._areas = new AreaCollection();
            clone._pendingSelection = null;
            clone._guid = Guid.NewGuid();
            clone.ClearEventHandlers();
            clone.ItemChanged = null;
            clone.AreaChanged = null;
            clone.ReadWriteLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            return clone;
        }

        /// <summary>
        /// Guards Areas and the selections of its areas while a simulation or a chart reads them.
        /// </summary>
        [Browsable(false)]
        public ReaderWriterLockSlim ReadWriteLock { get; private set; } = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        #endregion

        #region Selection

        [Browsable(false)]
        public IEnumerable<Guid> SelectedTreatmentUnitGuids => Areas.SelectMany(a => a.SelectedTreatmentUnitGuidsInInventoryYears).ToList();

        [Browsable(false)]
        public TreatmentUnitCollection SelectedTreatmentUnits
        {
            get
            {
                var collection = new TreatmentUnitCollection();
                foreach (var area in Areas)
                {
                    collection.AddRange(area.SelectedTreatmentUnits);
                }
                return collection;
            }
        }

        [Browsable(false)]
        public int SelectedTreatmentUnitCount => Areas.Sum(a => a.SelectedTreatmentUnitCount);

        [Browsable(false)]
        public int TreatmentUnitCountInSelectedAreas => Areas.Sum(a => a.SelectedTreatmentUnitCountInInventoryYears);

        [Browsable(false)]
        public int SelectedTreatmentUnitsWithProductiveArea =>
            Areas.Sum(a => a.SelectedTreatmentUnitInfos.Count(t => t.AdjustedAreaFactor > 0));

        [Browsable(false)]
        public bool HasInventoryYears => Areas.Any(a => a.HasInventoryYears);

        /// <summary>
        /// The earliest inventory year of the selected treatment units; the current year when no
        /// unit has one.
        /// </summary>
        [Browsable(false)]
        public int MinYear => Areas.Select(a => a.MinSelectedDate).Where(d => d.HasValue).Select(d => d.Value.Year).DefaultIfEmpty(DateTime.Now.Year).Min();

        [Browsable(false)]
        public int MaxYear => Areas.Select(a => a.MaxSelectedDate).Where(d => d.HasValue).Select(d => d.Value.Year).DefaultIfEmpty(DateTime.Now.Year).Max();

        [Browsable(false)]
        public int NumYears => MaxYear - MinYear + 1;

        /// <summary>
        /// The one treatment unit analysed when the project works on a single unit.
        /// </summary>
        [Browsable(false)]
        public Guid? TreatmentUnitGuid { get; set; }

        /// <summary>
        /// A treatment unit kept for copying between treatment programs.
        /// </summary>
        [Browsable(false)]
        public TreatmentUnit CopyTreatmentUnit { get; set; }

        /// <summary>
        /// A simulation can run when the forest database is valid and some treatment unit is
        /// selected.
        /// </summary>
        [Browsable(false)]
        public bool SimulationAllowed => ForestDbValid && SelectedTreatmentUnitCount > 0;

        #endregion

        #region Settings

        /// <summary>
        /// The periods simulated: the planning horizon and the additional result periods.
        /// </summary>
        [Browsable(false)]
        public int MaxPeriods => _planningHorizon + _additionalPeriods;

        [Category("Simulation"), Description("Number of periods to plan for")]
        public int PlanningHorizon
        {
            get { return _planningHorizon; }
            set { if (ChangeProperty(ref _planningHorizon, value)) onItemChanged(); }
        }

        [Category("Simulation"), Description("Periods simulated after the planning horizon")]
        public int AdditionalPeriods
        {
            get { return _additionalPeriods; }
            set { if (ChangeProperty(ref _additionalPeriods, value)) onItemChanged(); }
        }

        [Category("Simulation"), TypeConverter(typeof(PercentTypeConverter))]
        public double DiscountRate
        {
            get { return _discountRate; }
            set { if (ChangeProperty(ref _discountRate, value)) onItemChanged(); }
        }

        [Category("Simulation"), Description("Treatments in the middle of the periods")]
        public bool PeriodMidth
        {
            get { return _periodMidth; }
            set { if (ChangeProperty(ref _periodMidth, value)) onItemChanged(); }
        }

        [Category("Treatment programs")]
        public int MaxNumPrograms
        {
            get { return _maxNumPrograms; }
            set { if (ChangeProperty(ref _maxNumPrograms, value)) onItemChanged(); }
        }

        [Category("Treatment programs")]
        public bool UseTreatmentProposals
        {
            get { return _useTreatmentProposals; }
            set { if (ChangeProperty(ref _useTreatmentProposals, value)) onItemChanged(); }
        }

        [Category("Log")]
        public bool LogToFile
        {
            get { return _logToFile; }
            set { if (ChangeProperty(ref _logToFile, value)) onItemChanged(); }
        }

        [Browsable(false)]
        public IList<int> LogPeriods
        {
            get { return _logPeriods; }
            set { _logPeriods = value ?? new List<int>(); onItemChanged(); }
        }

        [Browsable(false)]
        public ISet<SpeciesGroupCode> LogSpecies
        {
            get { return _logSpecies; }
            set { _logSpecies = value ?? new HashSet<SpeciesGroupCode>(); onItemChanged(); }
        }

        [Category("Monte Carlo")]
        public int NumMonteCarloSimulations
        {
            get { return _numMonteCarloSimulations; }
            set { if (ChangeProperty(ref _numMonteCarloSimulations, value)) onItemChanged(); }
        }

        /// <summary>
        /// The seed of the stochastic models in the next run.
        /// </summary>
        [Browsable(false)]
        public int RandomSeed
        {
            get { return _randomSeed; }
            set { if (ChangeProperty(ref _randomSeed, value)) onItemChanged(); }
        }

        /// <summary>
        /// The seed the user picked; the run uses it.
        /// </summary>
        [Category("Monte Carlo")]
        public int RandomSeedPickedByUser
        {
            get { return _randomSeedPickedByUser; }
            set
            {
                ChangeProperty(ref _randomSeedPickedByUser, value);
                RandomSeed = value;
                onItemChanged();
            }
        }

        [Browsable(false)]
        public int AssignmentRandomSeed
        {
            get { return _assignmentRandomSeed; }
            set { if (ChangeProperty(ref _assignmentRandomSeed, value)) onItemChanged(); }
        }

        [Category("Monte Carlo")]
        public int AssignmentRandomSeedPickedByUser
        {
            get { return _assignmentRandomSeedPickedByUser; }
            set
            {
                ChangeProperty(ref _assignmentRandomSeedPickedByUser, value);
                AssignmentRandomSeed = value;
                onItemChanged();
            }
        }

        [Browsable(false)]
        public int? ReferenceYear
        {
            get { return _referenceYear; }
            set { _referenceYear = value; NotifyPropertyChanged(); onItemChanged(); }
        }

        [Category("Tactical planning")]
        public int TacticalNumPeriods
        {
            get { return _tacticalNumPeriods; }
            set { if (ChangeProperty(ref _tacticalNumPeriods, value)) onItemChanged(); }
        }

        [Category("Tactical planning")]
        public int TacticalPeriodLength
        {
            get { return _tacticalPeriodLength; }
            set { if (ChangeProperty(ref _tacticalPeriodLength, value)) onItemChanged(); }
        }

        [Category("Tactical planning")]
        public bool TacticalPeriodMidth
        {
            get { return _tacticalPeriodMidth; }
            set { if (ChangeProperty(ref _tacticalPeriodMidth, value)) onItemChanged(); }
        }

        [Category("Tactical planning")]
        public bool TacticalIncludeEmptyProgram
        {
            get { return _tacticalIncludeEmptyProgram; }
            set { if (ChangeProperty(ref _tacticalIncludeEmptyProgram, value)) onItemChanged(); }
        }

        [Category("Optimization")]
        public bool OptimizationRoundToInteger
        {
            get { return _optimizationRoundToInteger; }
            set { if (ChangeProperty(ref _optimizationRoundToInteger, value)) onItemChanged(); }
        }

        [Category("Optimization")]
        public double OptimizationAbsoluteMipGap
        {
            get { return _optimizationAbsoluteMipGap; }
            set { if (ChangeProperty(ref _optimizationAbsoluteMipGap, value)) onItemChanged(); }
        }

        [Category("Optimization")]
        public double OptimizationRelativeMipGap
        {
            get { return _optimizationRelativeMipGap; }
            set { if (ChangeProperty(ref _optimizationRelativeMipGap, value)) onItemChanged(); }
        }

        [Category("Optimization")]
        public int OptimizationTimeLimit
        {
            get { return _optimizationTimeLimit; }
            set { if (ChangeProperty(ref _optimizationTimeLimit, value)) onItemChanged(); }
        }

        [Category("Optimization")]
        public bool OptimizationMipIsRelative
        {
            get { return _optimizationMipIsRelative; }
            set { if (ChangeProperty(ref _optimizationMipIsRelative, value)) onItemChanged(); }
        }

        #endregion

        #region Random seeds

        /// <summary>
        /// The seed a model of the running simulation uses: the seed of the current Monte Carlo
        /// thread or of the active project's analysis area, plus the model's salt.
        /// </summary>
        public static int GetRandomSeedFromCurrentProject(RandomSeedSalt salt)
        {
            if (!(_randomSeedPerThread.Value is int seed))
            {
                var project = ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>()
                    ? Service<IProjectService>.Get().ActiveProject
                    : null;
                seed = project?.GetItem<AnalysisArea>()?.RandomSeed ?? 0;
            }
            return unchecked(seed + (int)salt);
        }

        /// <summary>
        /// A random generator seeded as GetRandomSeedFromCurrentProject says, the extra salt added
        /// (for example a hash of the prediction unit drawn for).
        /// </summary>
        public static Random GetRandomFromCurrentProject(RandomSeedSalt salt, int extraSalt = 0)
        {
            return new Random(unchecked(GetRandomSeedFromCurrentProject(salt) + extraSalt));
        }

        public static void AddRandomSeedPerThread(Thread thread, int seed)
        {
            _randomSeedPerThread.Value = seed;
        }

        public static void ClearRandomSeedPerThread()
        {
            _randomSeedPerThread.Value = null;
        }

        #endregion

        public override string ToString() => _forestDb?.ToString() ?? _name;
    }
}
