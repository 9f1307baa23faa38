/*
 * Models one forest area as a node in a tree of areas, built either from an Entity Framework
 * entity or from a data record shaped by SqlSelectArea. Children, parent, unit counts, unit infos
 * and full treatment units are fetched from ForestManager only on first read and then cached in
 * nullable fields. UnloadTreatmentUnits clears the unit caches so later reads fetch again. The
 * user's selection is kept as a set of unit GUIDs; each change marks the selection dirty, clears
 * the selected date caches and raises PropertyChanged and TreatmentUnitChanged. Date ranges and
 * the All* aggregates walk the subtree recursively, loading every descendant area they touch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Import;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// En area som repr‰senteras av en rad i tabellen "Area"
    /// </summary>
    public sealed class Area : UndoablePropertyChangedBase, IComparable, ICloneable, IEquatable<Area>
    {
        private readonly ForestManager _forestManager;
        private readonly Guid _areaGuid;
        private readonly Guid? _parentAreaGuid;
        private readonly double? _size;
        private readonly string _description;
        private readonly bool _hasInventoryYears;
        private readonly bool _isRoot;
        private readonly SamplingType _samplingType;
        private readonly ImportSourceType _importSource;
        /// <summary>
        /// The selection state of this area: GUIDs of selected units. It can hold GUIDs that are
        /// absent from TreatmentUnitInfos, which is why two selected counts exist further down.
        /// </summary>
        private HashSet<Guid> _selectedTreatmentUnitsGuids;
        private Area _parent;
        /// <summary>
        /// Lazy caches: null means "not fetched yet". The first read of the matching property fills
        /// them, and UnloadTreatmentUnits resets the unit-related ones.
        /// </summary>
        private IList<TreatmentUnitInfo> _treatmentUnitInfos;
        private TreatmentUnitCollection _treatmentUnits;
        private TreatmentUnitCollection _selectedTreatmentUnits;
        private AreaCollection _areas;
        private int _maxPeriods;
        /// <summary>
        /// Null until TreatmentUnitCount or ChildAreaCount first asks ForestManager. After that the
        /// cached value is returned without a new query.
        /// </summary>
        private int? _treatmentUnitCount;
        private int? _areaCount;
        /// <summary>
        /// Preset by the constructors and replaced when children load. A null value is never
        /// cached, so every read of MinDate or MaxDate that yields null repeats the walk.
        /// </summary>
        private DateTime? _minDate;
        private DateTime? _maxDate;
        /// <summary>
        /// Derived from the selected units only. onSelectionChanged and UnloadTreatmentUnits reset
        /// these to null so the next read recomputes them.
        /// </summary>
        private DateTime? _selectedMinDate;
        private DateTime? _selectedMaxDate;
        /// <summary>
        /// Dirty flag for _selectedTreatmentUnits. Set by onSelectionChanged, cleared when
        /// SelectedTreatmentUnits rebuilds the collection.
        /// </summary>
        private bool _selectionChanged;


        #region Konstruktorer

        /// <summary>
        /// The select list order must match DBCol, because the record constructor reads columns by
        /// those indices. The LEFT JOIN keeps areas with no units, giving them count 0 and null
        /// dates.
        /// </summary>
        internal static readonly string SqlSelectArea = "SELECT Area.AreaGuid, Area.Area, Area.ParentAreaGuid, Area.Description, Area.HasInventoryYears, Area.IsRoot, " +
                                               "Area.SamplingType, COUNT(TreatmentUnitGuid), MIN(TreatmentUnit.Date), MAX(TreatmentUnit.Date), Area.ImportSource " +
                                               "FROM Area LEFT JOIN TREATMENTUNIT ON AREA.AreaGuid = TreatmentUnit.AreaGuid ";

        /// <summary>
        /// Groups by every non-aggregate column of SqlSelectArea, so COUNT, MIN and MAX are
        /// computed per area. The caller appends this after any WHERE clause.
        /// </summary>
        internal static readonly string SqlGroupBy = "GROUP BY Area.AreaGuid, Area.Area, Area.ParentAreaGuid, Area.Description, Area.HasInventoryYears, Area.IsRoot, Area.SamplingType, Area.ImportSource";

        /// <summary>
        /// Column positions in a record produced by SqlSelectArea. For example, MinDate = 8 is the
        /// ninth select item, MIN(TreatmentUnit.Date).
        /// </summary>
        internal enum DBCol
        {
            AreaGuid = 0,
            Area = 1,
            ParentAreaGuid = 2,
            Description = 3,
            HasInventoryYears = 4,
            IsRoot = 5,
            SamplingType = 6,
            TreatmentUnitCount = 7,
            MinDate = 8,
            MaxDate = 9,
            ImportSource = 10,
        }

        /// <summary>
        /// maxPeriods must be at least 1. It is stored and later passed to ForestManager whenever
        /// parent, children or units are loaded.
        /// </summary>
        public Area(BaseLayer.Database.ForestDb.Models.AreaEntity entity, ForestManager forestManager, int maxPeriods)
        {
            _selectedTreatmentUnitsGuids = new HashSet<Guid>();
            _selectionChanged = false;

            if (forestManager == null || entity == null)
            {
                throw new ArgumentNullException();
            }
            if (maxPeriods < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maxPeriods));
            }

            this._forestManager = forestManager;
            _maxPeriods = maxPeriods;
            _description = entity.Description;
            _parent = null;
            _areaGuid = entity.AreaGuid;
            _parentAreaGuid = entity.ParentAreaGuid;
            _size = entity.Size;
            // An area is a root when it has no parent GUID, whatever the IsRoot flag says. For
            // example, ParentAreaGuid = null with IsRoot = false still gives _isRoot = true.
            _isRoot = _parentAreaGuid is null || entity.IsRoot;
            _hasInventoryYears = entity.HasInventoryYears;
            _samplingType = entity.SamplingType.ToValidEnumOrDefault(SamplingType.Undefined);
            _importSource = entity.ImportSource.ToValidEnumOrDefault(ImportSourceType.Undefined);
            // The earliest unit date at midnight. Because the selector yields a nullable value, an
            // empty unit list gives null here instead of throwing.
            _minDate = entity.TreatmentUnits.Min(tUnit => tUnit.Date)?.ToDateTime(new TimeOnly());
            _maxDate = entity.TreatmentUnits.Max(tUnit => tUnit.Date)?.ToDateTime(new TimeOnly());
        }

        /// <summary>
        /// Same as the entity constructor, except that the supplied dates replace those computed
        /// from entity.TreatmentUnits, which lets the caller pass precomputed dates.
        /// </summary>
        public Area(BaseLayer.Database.ForestDb.Models.AreaEntity entity, ForestManager forestManager, int maxPeriods, DateTime? minDate, DateTime? maxDate)
            : this(entity, forestManager, maxPeriods)
        {
            _minDate = minDate;
            _maxDate = maxDate;
        }

        /// <summary>
        /// Reads one row of SqlSelectArea ... SqlGroupBy by DBCol position. Nullable columns are
        /// checked with IsDBNull first, and missing enum or flag values fall back to 0 or false.
        /// </summary>
        internal Area(IDataRecord recArea, ForestManager forestManager, int maxPeriods)
        {
            _selectedTreatmentUnitsGuids = new HashSet<Guid>();
            _selectionChanged = false;

            if (forestManager == null || recArea == null)
            {
                throw new ArgumentNullException();
            }
            if (maxPeriods < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maxPeriods));
            }

            this._forestManager = forestManager;
            _maxPeriods = maxPeriods;
            _description = recArea.GetString((int)DBCol.Description);
            _parent = null;
            _areaGuid = recArea.GetGuid((int)DBCol.AreaGuid);
            _parentAreaGuid = recArea.IsDBNull((int)DBCol.ParentAreaGuid) ? null : recArea.GetGuid((int)DBCol.ParentAreaGuid);
            _size = recArea.IsDBNull((int)DBCol.Area) ? null : recArea.GetFloat((int)DBCol.Area);
            var isRootColNotNull = !recArea.IsDBNull((int)DBCol.IsRoot) && recArea.GetBoolean((int)DBCol.IsRoot);
            _isRoot = _parentAreaGuid is null || isRootColNotNull;
            _hasInventoryYears = !recArea.IsDBNull((int)DBCol.HasInventoryYears) && recArea.GetBoolean((int)DBCol.HasInventoryYears);
            // A DB null becomes 0 before the cast. Unlike the entity constructor, no validity
            // check is applied to the integer.
            _samplingType = (SamplingType)(recArea.IsDBNull((int)DBCol.SamplingType) ? 0 : recArea.GetInt32((int)DBCol.SamplingType));
            _importSource = (ImportSourceType)(recArea.IsDBNull((int)DBCol.ImportSource) ? 0 : recArea.GetInt32((int)DBCol.ImportSource));
            _minDate = recArea.IsDBNull((int)DBCol.MinDate) ? null : recArea.GetDateTime((int)DBCol.MinDate);
            _maxDate = recArea.IsDBNull((int)DBCol.MaxDate) ? null : recArea.GetDateTime((int)DBCol.MaxDate);
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public int TreatmentUnitCount
        {
            // The first read asks ForestManager and caches the answer until UnloadTreatmentUnits
            // resets it. Each later read costs nothing.
            get
            {
                if (_treatmentUnitCount == null)
                {
                    _treatmentUnitCount = _forestManager.GetTreatmentUnitCount(this);
                }

                return (int)_treatmentUnitCount;
            }
        }

        [Browsable(false)]
        public int ChildAreaCount
        {
            // Cached after the first query. UnloadTreatmentUnits does not clear it.
            get
            {
                if (_areaCount == null)
                {
                    _areaCount = _forestManager.GetChildAreaCount(this);
                }

                return (int)_areaCount;
            }
        }

        /// <summary>
        /// Counts only selected GUIDs that also appear in TreatmentUnitInfos, and loads those infos
        /// if needed. For example, 3 selected GUIDs of which 2 are in the infos give 2 here and 3
        /// from SelectedTreatmentUnitCount.
        /// </summary>
        public int SelectedTreatmentUnitCountInInventoryYears => SelectedTreatmentUnitInfos.Count;
        public int SelectedTreatmentUnitCount => _selectedTreatmentUnitsGuids.Count;

        /// <summary>
        /// Notification event for when a treatment unit in this specific area have been changed
        /// </summary>
        public event EventHandler<ItemChangedEventArgs<Guid>> TreatmentUnitChanged;

        public bool HasInventoryYears => _hasInventoryYears;

        public DateTime? MinDate
        {
            get
            {
                // Walks this area's unit infos and then its descendants, loading them if needed.
                if (_minDate == null)
                {
                    _minDate = minDateFromChildAreas(this, TreatmentUnitInfos);
                }

                return _minDate;
            }
        }

        public DateTime? MaxDate
        {
            get
            {
                if (_maxDate == null)
                {
                    _maxDate = maxDateFromChildAreas(this, TreatmentUnitInfos);
                }

                return _maxDate;
            }
        }

        public DateTime? MinSelectedDate
        {
            get
            {
                if (_selectedMinDate == null)
                {
                    _selectedMinDate = minDateFromChildAreas(this, SelectedTreatmentUnitInfos);
                }

                return _selectedMinDate;
            }
        }

        public DateTime? MaxSelectedDate
        {
            get
            {
                if (_selectedMaxDate == null)
                {
                    _selectedMaxDate = maxDateFromChildAreas(this, SelectedTreatmentUnitInfos);
                }

                return _selectedMaxDate;
            }
        }

        /// <summary>
        /// Returns null at once when this area has no inventory years, even if children have dates.
        /// Otherwise it takes the earliest valid unit date and merges it with the children's
        /// MinDate (MinSelectedDate for selected infos) through HMath.Min. For example, units dated 2015 and 2012 give 2012 before the
        /// merge. Reading each child's MinDate recurses down the tree.
        /// </summary>
        private DateTime? minDateFromChildAreas(Area area, IEnumerable<TreatmentUnitInfo> infos)
        {
            if (!area.HasInventoryYears)
            {
                return null;
            }

            DateTime? min = null;

            foreach (var info in infos)
            {
                if (info.Date.Year > 0) //Between 0 and 1 is not possible year, is invalid (see Unitest DateTest)
                {
                    if (min == null || info.Date < min.Value)
                    {
                        min = info.Date;
                    }
                }
            }

            // Reading Children can trigger loadChildren, which calls back into this method.
            // Because loadChildren assigns _areas first, the nested read returns the cached
            // collection instead of loading again.
            if (area.Children.Count > 0)
            {
                var minChildDate = ReferenceEquals(infos, area.TreatmentUnitInfos)
                    ? area.Children.MinOrDefault(a => a.MinDate)
                    : area.Children.MinOrDefault(a => a.MinSelectedDate);
                return HMath.Min(min, minChildDate);
            }

            return min;
        }

        /// <summary>
        /// Mirrors minDateFromChildAreas: null without inventory years, otherwise the latest unit
        /// date with a Year above zero, merged with the children's MaxDate (MaxSelectedDate for
        /// selected infos) through HMath.Max.
        /// </summary>
        private DateTime? maxDateFromChildAreas(Area area, IEnumerable<TreatmentUnitInfo> infos)
        {
            if (!area.HasInventoryYears)
            {
                return null;
            }

            DateTime? max = null;

            foreach (var info in infos)
            {
                if (info.Date.Year > 0) //Between 0 and 1 is not possible year, is invalid (see Unitest DateTest)
                {
                    if (max == null || info.Date > max.Value)
                    {
                        max = info.Date;
                    }
                }
            }

            if (area.Children.Count > 0)
            {
                var maxChildDate = ReferenceEquals(infos, area.TreatmentUnitInfos)
                    ? area.Children.MaxOrDefault(a => a.MaxDate)
                    : area.Children.MaxOrDefault(a => a.MaxSelectedDate);
                return HMath.Max(max, maxChildDate);
            }

            return max;
        }

        /// <summary>
        /// If this area is loaded with TreatmentUnitInfos then min- and max inventory year should be updated.
        /// </summary>
        private void updateMinAndMaxInventoryYearFromChildAreas()
        {
            // Overwrites the dates set by the constructors, so after children load, MinDate and
            // MaxDate come from the unit infos and the subtree, not from the database aggregate.
            var infos = TreatmentUnitInfos;
            _minDate = minDateFromChildAreas(this, infos);
            _maxDate = maxDateFromChildAreas(this, infos);
            _selectedMinDate = minDateFromChildAreas(this, SelectedTreatmentUnitInfos);
            _selectedMaxDate = maxDateFromChildAreas(this, SelectedTreatmentUnitInfos);
        }

        public SamplingType SamplingTypeCode => _samplingType;

        public ImportSourceType ImportSource => _importSource;

        [Browsable(false)]
        public int MaxPeriods
        {
            get { return _maxPeriods; }
            set { _maxPeriods = value; }
        }

        #endregion

        #region CompareTo

        /// <summary>
        /// Areas are ordered and compared by GUID only. A null argument sorts first (returns 1),
        /// and any non-Area argument throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            if (obj.GetType() != GetType())
            {
                throw new ArgumentException("Invalid comparison");
            }

            var x = (Area)obj;
            return _areaGuid.CompareTo(x._areaGuid);
        }

        internal bool ChildAreasLoaded => _areas != null;
        public double? Size => _size;
        /// <summary>
        /// Unique identifier, Guid, PK
        /// </summary>
        [Browsable(false)]
        public Guid AreaGuid => _areaGuid;
        public string Description => _description;

        /// <summary>
        /// Equality is GUID identity. A null argument gives CompareTo = 1 and therefore false.
        /// </summary>
        public bool Equals(Area other) => CompareTo(other) == 0;

        #endregion

        #region Object overrides

        public override bool Equals(object obj) => obj is Area a && Equals(a);

        public override int GetHashCode() => _areaGuid.GetHashCode();

        public override string ToString() => Description;

        #endregion

        #region Child/Parent related methods

        [Browsable(false)]
        public Area Parent
        {
            // SetParent can supply the parent directly. Otherwise the first read fetches it by
            // GUID and caches it, and a root with no parent GUID always returns null.
            get
            {
                if (_parentAreaGuid.HasValue)
                {
                    return _parent ?? (_parent = _forestManager.GetArea(_parentAreaGuid.Value, _maxPeriods));
                }

                return null;
            }
        }

        [Browsable(false)]
        public AreaCollection Children => _areas ?? loadChildren();

        /// <summary>
        /// _areas is assigned before the date update on purpose. The update reads Children, and an
        /// unassigned _areas would load the children again.
        /// </summary>
        private AreaCollection loadChildren()
        {
            _areas = _forestManager.GetChildAreas(this, _maxPeriods);
            updateMinAndMaxInventoryYearFromChildAreas();
            return _areas;
        }

        [Browsable(false)]
        public AreaCollection AllChildren
        {
            // Builds a new collection on every read, with all direct children first, then each
            // child's full subtree in turn. This loads every descendant level.
            get
            {
                var areas = new AreaCollection();

                areas.AddRange(Children);
                foreach (var area in Children)
                {
                    areas.AddRange(area.AllChildren);
                }

                return areas;
            }
        }

        [Browsable(false)]
        public IList<TreatmentUnitInfo> TreatmentUnitInfos
        {
            get
            {
                // Fetched once and cached. This is the lightweight unit data that dates, counts
                // and selection filtering rely on.
                return _treatmentUnitInfos ?? (_treatmentUnitInfos = _forestManager.GetTreatmentUnitInfos(this));
            }
        }

        [Browsable(false)]
        public IList<TreatmentUnitInfo> SelectedTreatmentUnitInfos
        {
            get
            {
                // Recomputed on every read as a new list, with no caching, so callers that read it
                // repeatedly pay for the filter each time.
                var info = TreatmentUnitInfos.Where(tu => _selectedTreatmentUnitsGuids.Contains(tu.Guid)).ToList();
                return info;
            }
        }

        [Browsable(false)]
        public IEnumerable<Guid> SelectedTreatmentUnitGuids => _selectedTreatmentUnitsGuids;

        [Browsable(false)]
        public IEnumerable<Guid> SelectedTreatmentUnitGuidsInInventoryYears => SelectedTreatmentUnitInfos.Select(i => i.Guid);

        [Browsable(false)]
        public TreatmentUnitCollection TreatmentUnits
        {
            get
            {
                // Returns the cached collection when present, including one assigned through the
                // internal setter.
                if (_treatmentUnits != null)
                {
                    return _treatmentUnits;
                }
                // An area with no units gets an empty collection without a unit fetch. The count
                // itself may still query on first read.
                if (TreatmentUnitCount == 0)
                {
                    _treatmentUnits = new TreatmentUnitCollection();
                }
                else
                {
                    // Runs the fetch on a thread-pool thread and blocks the caller until it
                    // completes, so this getter stays synchronous.
                    var treatmentUnits = Task.Run(() => _forestManager.GetTreatmentUnits(this, _maxPeriods)).GetAwaiter()
                        .GetResult();
                    _treatmentUnits = treatmentUnits.ToCollection();
                }

                return _treatmentUnits;
            }
            internal set { _treatmentUnits = value; }
        }

        /// <summary>
        /// Retrieves selected Treatmentunits in INVENTORYUNITS for this Area
        /// </summary>
        [Browsable(false)]
        public TreatmentUnitCollection SelectedTreatmentUnits
        {
            get
            {
                // Rebuilt when never built or when the selection changed since the last build. The
                // rebuild loads all TreatmentUnits of this area first.
                if (_selectedTreatmentUnits == null || _selectionChanged)
                {
                    _selectedTreatmentUnits = (from tu in TreatmentUnits
                                               where _selectedTreatmentUnitsGuids.Contains(tu.TreatmentUnitGuid)
                                               select tu).ToCollection();

                    _selectionChanged = false;
                }

                return _selectedTreatmentUnits;
            }
        }

        /// <summary>
        /// Returns true if area is an descendant of "this"
        /// </summary>
        public bool Contains(Area area)
        {
            // Checks direct children first, then searches each child's subtree depth-first. Every
            // level visited loads its children.
            if (Children.ContainsId(area.AreaGuid))
            {
                return true;
            }

            return Children.Any(child => child.Contains(area));
        }
        public bool IsTreatmentUnitsLoaded()
        {
            return _treatmentUnits != null;
        }
        public bool IsRoot()
        {
            return _isRoot;
        }
        [Browsable(false)]
        public int AllTreatmentUnitsCount
        {
            get
            {
                // This area's own count plus each descendant's count. Any descendant whose count
                // is not cached causes one query.
                var count = TreatmentUnitCount;
                var allChildren = getAllChildAreas();

                return count + allChildren.Sum(a => a.TreatmentUnitCount);
            }
        }
        [Browsable(false)]
        public ForestManager ForestManager => _forestManager;

        [Browsable(false)]
        public TreatmentUnitCollection AllTreatmentUnits
        {
            get
            {
                // Forces a full load of this area's units and those of every descendant into one
                // new collection, with this area's units first.
                var allChildren = getAllChildAreas();
                var allTUnits = new TreatmentUnitCollection();
                allTUnits.AddRange(TreatmentUnits);
                foreach (var area in allChildren)
                {
                    allTUnits.AddRange(area.TreatmentUnits);
                }

                return allTUnits;
            }
        }
        [Browsable(false)]
        public TreatmentUnitInfoCollection AllTreatmentUnitInfos
        {
            get
            {
                // Like AllTreatmentUnits but with the lightweight infos, so only the info lists of
                // each area are fetched.
                var allChildren = getAllChildAreas();
                var allInfos = new TreatmentUnitInfoCollection(TreatmentUnitInfos);
                foreach (var area in allChildren)
                {
                    var infoCol = new TreatmentUnitInfoCollection(area.TreatmentUnitInfos);
                    allInfos.AddRange(infoCol);
                }

                return allInfos;
            }
        }
        public IEnumerable<TreatmentUnit> AllTreatmentUnitsEnumerable
        {
            // Deferred iterator. Descendants are loaded only on the first MoveNext, and each
            // area's units are loaded when the enumeration reaches it.
            get
            {
                var allChildren = getAllChildAreas();
                foreach (var treatmentUnit in TreatmentUnits)
                {
                    yield return treatmentUnit;
                }

                foreach (var area in allChildren)
                {
                    foreach (var treatmentUnit in area.TreatmentUnits)
                    {
                        yield return treatmentUnit;
                    }
                }
            }
        }

        private AreaCollection getAllChildAreas()
        {
            // Ensures children are loaded, which also refreshes the cached dates, before asking
            // the collection for all descendant areas.
            if (_areas == null)
            {
                loadChildren();
            }

            return _areas.AllAreas;
        }

        private void onTunitChanged(Guid tUnit, ListChangedType changeType)
        {
            // Raises TreatmentUnitChanged with the unit GUID and kind of change. The
            // whole-selection operations pass Guid.Empty.
            TreatmentUnitChanged?.Invoke(this, new ItemChangedEventArgs<Guid>(tUnit, changeType));
        }

        private void onAreaChanged()
        {
            // Tells bound views that the "Areas" property changed, which every selection change in
            // this area triggers.
            NotifyPropertyChanged(this, new PropertyChangedEventArgs("Areas"));
        }

        [Browsable(false)]
        public Guid? ParentAreaGuid => _parentAreaGuid;

        #endregion

        #region Tunit selection

        private void onSelectionChanged()
        {
            // Marks SelectedTreatmentUnits for rebuild and drops the selected date caches so the
            // next reads recompute them from the new selection.
            _selectionChanged = true;
            _selectedMinDate = null;
            _selectedMaxDate = null;
        }

        /// <summary>
        /// Replaces the cached parent without touching _parentAreaGuid, so a later Parent read
        /// returns this instance instead of fetching.
        /// </summary>
        public void SetParent(Area a) => _parent = a;

        public bool IsTreatmentUnitSelected(Guid guid) => _selectedTreatmentUnitsGuids.Contains(guid);

        public void ClearSelectedTreatmentUnits()
        {
            // Always notifies, even if the set was already empty. The deletion event carries
            // Guid.Empty and not the GUIDs that were removed.
            _selectedTreatmentUnitsGuids.Clear();
            onSelectionChanged();
            onAreaChanged();
            onTunitChanged(Guid.Empty, ListChangedType.ItemDeleted);
        }

        public void SelectTreatmentUnits(IEnumerable<TreatmentUnit> tUnits)
        {
            // TreatmentUnitChanged fires for every unit passed, including ones already selected.
            // Caches are invalidated and PropertyChanged is raised only if at least one GUID was
            // new.
            var anyChanges = false;
            foreach (var tu in tUnits)
            {
                anyChanges |= _selectedTreatmentUnitsGuids.Add(tu.TreatmentUnitGuid);
                onTunitChanged(tu.TreatmentUnitGuid, ListChangedType.ItemAdded);
            }

            if (anyChanges)
            {
                onSelectionChanged();
                onAreaChanged();
            }
        }

        /// <summary>
        /// Marks a treatment unit as selected, but does not deselect other treatment units in this area
        /// </summary>
        /// <param name="tUnitGuid">The treatment unit guid to select</param>
        public void SelectTreatmentUnit(Guid tUnitGuid)
        {
            // Selecting an already-selected unit returns without raising any event.
            if (_selectedTreatmentUnitsGuids.Contains(tUnitGuid))
            {
                return;
            }
            _selectedTreatmentUnitsGuids.Add(tUnitGuid);
            onSelectionChanged();
            onAreaChanged();
            onTunitChanged(tUnitGuid, ListChangedType.ItemAdded);
        }

        /// <summary>
        /// Deselects the provided treatment unit
        /// </summary>
        /// <param name="tUnitGuid">The treatment unit to deselect</param>
        public void DeselectTreatmentUnit(Guid tUnitGuid)
        {
            // Deselecting a unit that is not selected returns silently with no events.
            if (!_selectedTreatmentUnitsGuids.Contains(tUnitGuid))
            {
                return;
            }

            _selectedTreatmentUnitsGuids.Remove(tUnitGuid);
            onSelectionChanged();
            onAreaChanged();
            onTunitChanged(tUnitGuid, ListChangedType.ItemDeleted);
        }

        public void SelectAllTreatmentUnits()
        {
            // Selects every unit listed in this area's infos, then recurses so each descendant
            // selects its own units and raises its own events.
            foreach (var tunit in TreatmentUnitInfos)
            {
                _selectedTreatmentUnitsGuids.Add(tunit.Guid);
            }

            foreach (var area in Children)
            {
                area.SelectAllTreatmentUnits();
            }

            onSelectionChanged();
            onAreaChanged();
            onTunitChanged(Guid.Empty, ListChangedType.ItemAdded);
        }

        #endregion

        /// <summary>
        /// Method to unload treatment units, to release memory
        /// </summary>
        public void UnloadTreatmentUnits()
        {
            // Drops unit caches so memory can be reclaimed. The selected GUIDs, child areas, area
            // count and MinDate/MaxDate stay, so the selection survives and the next reads fetch
            // from ForestManager again.
            _treatmentUnitInfos = null;
            _treatmentUnits = null;
            _selectedTreatmentUnits = null;
            _selectedMinDate = null;
            _selectedMaxDate = null;
            _treatmentUnitCount = null;
        }

        #region Clone

        object ICloneable.Clone()
        {
            // MemberwiseClone copies references, so the clone shares the parent, the unit infos
            // and any event subscribers. The selected-GUID set is copied and the three collections
            // below are replaced with their Clone results.
            var clone = (Area)MemberwiseClone();
            clone._selectedTreatmentUnitsGuids = new HashSet<Guid>(_selectedTreatmentUnitsGuids);
            if (_areas != null)
            {
                clone._areas = (AreaCollection)_areas.Clone();
            }
            if (_treatmentUnits != null)
            {
                clone._treatmentUnits = (TreatmentUnitCollection)_treatmentUnits.Clone();
            }
            if (_selectedTreatmentUnits != null)
            {
                clone._selectedTreatmentUnits = (TreatmentUnitCollection)_selectedTreatmentUnits.Clone();
            }

            return clone;
        }

        #endregion

        #region Fetch treatment units as stream

        /// <summary>
        /// Fetches treatment units as a stream, yielding them batch by batch using async-await.
        /// </summary>
        /// <param name="maxPeriods">Filter this number of periods on each treatment unit</param>
        /// <param name="batchSize">Batch size of treatment units, larger values will result in faster database reads, smaller values improved latency</param>
        /// <returns>A treatment unit enumerable/stream, with added elements</returns>
        [Browsable(false)]
        public async IAsyncEnumerable<IList<TreatmentUnit>> FetchTreatmentUnitsInBatches(int maxPeriods, int batchSize)
        {
            // Passes the caller's maxPeriods, not this area's _maxPeriods, to ForestManager.
            // Nothing is read until the caller starts awaiting the returned stream, and each item
            // yielded is a whole batch.
            var enumerator = _forestManager.GetAllTreatmentUnitsInChunk(this, maxPeriods, batchSize);

            await foreach (var tunit in enumerator)
            {
                yield return tunit;
            }
        }

        #endregion
    }
}
