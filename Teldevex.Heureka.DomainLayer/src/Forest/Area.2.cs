/*
 * Models one node of a tree of forest areas. Each area is built from one database row and then
 * filled lazily through ForestManager: the parent, child areas, treatment-unit infos, treatment
 * units and counts are each fetched on first access and cached in fields. A per-area set of
 * selected treatment-unit guids holds the selection state. Every method that changes the selection
 * marks the cached selected collection and selected date bounds stale, then raises property-change
 * and TreatmentUnitChanged notifications. The date bounds combine this area's infos with the
 * children's bounds, so reading one recurses through the subtree and loads child areas. Ordering,
 * equality and hashing rest on AreaGuid alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Import;

#pragma warning disable 1591

namespace Teldevex.Heureka.DomainLayer.Forest {
  public sealed class Area : UndoablePropertyChangedBase, IComparable, ICloneable, IEquatable<Area>
  {
    /// <summary>
    /// Rows come from a LEFT JOIN, so an area with no treatment units still yields one row, with a
    /// count of 0 and null dates. Callers append any WHERE clause and then SqlGroupBy, which names
    /// every non-aggregated column.
    /// </summary>
    internal static readonly string SqlSelectArea =
      "SELECT Area.AreaGuid, Area.Area, Area.ParentAreaGuid, Area.Description, Area.HasInventoryYears, " +
      "Area.IsRoot, Area.SamplingType, COUNT(TreatmentUnitGuid), MIN(TreatmentUnit.Date), MAX(TreatmentUnit.Date), Area.ImportSource " +
      "FROM Area LEFT JOIN TREATMENTUNIT ON AREA.AreaGuid = TreatmentUnit.AreaGuid ";
    internal static readonly string SqlGroupBy =
      "GROUP BY Area.AreaGuid, Area.Area, Area.ParentAreaGuid, Area.Description, Area.HasInventoryYears, " +
      "Area.IsRoot, Area.SamplingType, Area.ImportSource";
    /// <summary>
    /// Ordinals of the columns in SqlSelectArea, in select order. For example, TreatmentUnitCount
    /// is 7, the COUNT column, and ImportSource is 10. Reordering either side breaks the
    /// constructor's reads.
    /// </summary>
    internal enum DBCol {
      AreaGuid = 0, Area, ParentAreaGuid, Description, HasInventoryYears,
      IsRoot, SamplingType, TreatmentUnitCount, MinDate, MaxDate,
      ImportSource
    };

    #region Fields
    private readonly ForestManager _forestManager;
    private readonly bool _hasInventoryYears;
    private readonly bool _isRoot;
    private readonly double? _size;
    private readonly string _description;
    private readonly SamplingType _samplingType;
    private readonly ImportSourceType _importSource;

    private Guid _areaGuid;
    private Guid? _parentAreaGuid;
    private Area _parent;
    /// <summary>
    /// The selection state of this area alone. It may hold guids absent from TreatmentUnitInfos,
    /// which is why two selected counts differ.
    /// </summary>
    private HashSet<Guid> _selectedTreatmentUnitsGuids = new HashSet<Guid>();

    private IList<TreatmentUnitInfo> _treatmentUnitInfos;

    private TreatmentUnitCollection _treatmentUnits;
    private TreatmentUnitCollection _selectedTreatmentUnits;
    private AreaCollection _areas;
    private int _maxPeriods;
    private int? _treatmentUnitCount;
    private int? _areaCount;

    private DateTime? _minDate;
    private DateTime? _maxDate;
    private DateTime? _selectedMinDate;
    private DateTime? _selectedMaxDate;

    /// <summary>
    /// Set by onSelectionChanged so that SelectedTreatmentUnits rebuilds its cached collection on
    /// the next read.
    /// </summary>
    private bool _selectionChanged = false;
    #endregion

    #region Properties
    #region Public Properties
    [Browsable(false)]
    public int TreatmentUnitCount {
      // Fetched once and cached. UnloadTreatmentUnits clears the cache, so the next read asks
      // ForestManager again.
      get {
        if (_treatmentUnitCount.HasValue == false) {
          _treatmentUnitCount = _forestManager.GetTreatmentUnitCount(this);
        }

        return (int)_treatmentUnitCount;
      }
    }

    [Browsable(false)]
    public int ChildAreaCount {
      // Cached after the first ForestManager call; nothing shown resets it.
      get {
        if(_areaCount.HasValue == false) {
          _areaCount = _forestManager.GetChildAreaCount(this);
        }

        return (int)_areaCount;
      }
    }

    /// <summary>
    /// Counts only selected guids that match an info of this area, unlike
    /// SelectedTreatmentUnitCount. With guids {a, b, c} selected and infos for a and b, this gives
    /// 2 and the other gives 3.
    /// </summary>
    public int SelectedTreatmentUnitCountInInventoryYears {
      get {
        return SelectedTreatmentUnitInfos.Count;
      }
    }

    public int SelectedTreatmentUnitCount {
      get {
        return _selectedTreatmentUnitsGuids.Count;
      }
    }
    #endregion
    #endregion

    #region Events
    /// <summary>
    /// Raised for each changed unit guid, or with Guid.Empty when a whole selection is cleared or
    /// filled.
    /// </summary>
    public event EventHandler<ItemChangedEventArgs<Guid>> TreatmentUnitChanged;
    #endregion

    #region Property accessors
    public bool HasInventoryYears {
      get {
        return _hasInventoryYears;
      }
    }

    /// <summary>
    /// A null cache means not yet computed. An area without inventory years yields null again, so
    /// such areas recompute on every read.
    /// </summary>
    public DateTime? MinDate {
      get {
        if (_minDate.HasValue == false) {
          _minDate = minDateFromChildAreas(this, TreatmentUnitInfos);
        }
        return _minDate;
      }
    }

    public DateTime? MaxDate {
      get {
        if (_maxDate.HasValue == false) {
          _maxDate = maxDateFromChildAreas(this, TreatmentUnitInfos);
        }
        return _maxDate;
      }
    }

    /// <summary>
    /// The selected bounds start uncomputed and are reset by every selection change. Reading one
    /// builds SelectedTreatmentUnitInfos and walks the children's selected bounds.
    /// </summary>
    public DateTime? MinSelectedDate {
      get {
        if (_selectedMinDate.HasValue == false) {
          _selectedMinDate = minDateFromChildAreas(this, SelectedTreatmentUnitInfos);
        }
        return _selectedMinDate;
      }
    }

    public DateTime? MaxSelectedDate {
      get {
        if (_selectedMaxDate.HasValue == false) {
          _selectedMaxDate = maxDateFromChildAreas(this, SelectedTreatmentUnitInfos);
        }
        return _selectedMaxDate;
      }
    }

    /// <summary>
    /// Gives null for an area without inventory years. Infos whose year is 0 or less are skipped as
    /// unset dates. The result is the earliest of this area's own infos and the children's MinDate
    /// (MinSelectedDate for selected infos), so one call recurses through the whole subtree.
    /// </summary>
    private DateTime? minDateFromChildAreas(Area area, IEnumerable<TreatmentUnitInfo> infos) {
      if (!area.HasInventoryYears) return null;
      DateTime? minDate = null;
      foreach (TreatmentUnitInfo info in infos) {
        if (info.Date.Year > 0) {
          if (minDate == null || info.Date < minDate.Value) {
            minDate = info.Date;
          }
        }
      }
      if (area.Children.Count > 0) {
        // TreatmentUnitInfos returns the cached list, while SelectedTreatmentUnitInfos builds a
        // new list on each read. Reference equality therefore tells which of the two sets the
        // caller passed, and picks the matching bound from the children.
        DateTime? minDateFromChildAreas = ReferenceEquals(infos, area.TreatmentUnitInfos)
          ? area.Children.MinOrDefault(a => a.MinDate)
          : area.Children.MinOrDefault(a => a.MinSelectedDate);
        return HMath.Min(minDate, minDateFromChildAreas);
      }
      return minDate;
    }

    private DateTime? maxDateFromChildAreas(Area area, IEnumerable<TreatmentUnitInfo> infos) {
      if (!area.HasInventoryYears) return null;
      DateTime? maxDate = null;
      foreach (TreatmentUnitInfo info in infos) {
        if (info.Date.Year > 0) {
          if (maxDate == null || info.Date > maxDate.Value) {
            maxDate = info.Date;
          }
        }
      }
      if (area.Children.Count > 0) {
        DateTime? maxDateFromChildAreas = ReferenceEquals(infos, area.TreatmentUnitInfos)
          ? area.Children.MaxOrDefault(a => a.MaxDate)
          : area.Children.MaxOrDefault(a => a.MaxSelectedDate);
        return HMath.Max(maxDate, maxDateFromChildAreas);
      }
      return maxDate;
    }

    /// <summary>
    /// Recomputes all four cached bounds. This replaces any bounds read from the database row with
    /// values from the loaded infos and children.
    /// </summary>
    private void updateMinAndMaxInventoryYearFromChildAreas() {
      _minDate = minDateFromChildAreas(this, TreatmentUnitInfos);
      _maxDate = maxDateFromChildAreas(this, TreatmentUnitInfos);
      _selectedMinDate = minDateFromChildAreas(this, SelectedTreatmentUnitInfos);
      _selectedMaxDate = maxDateFromChildAreas(this, SelectedTreatmentUnitInfos);
    }

    public SamplingType SamplingTypeCode {
      get {
        return _samplingType;
      }
    }
    
    public ImportSourceType ImportSource {
      get {
        return _importSource;
      }
    }

    /// <summary>
    /// Passed to every later ForestManager load of the parent, children and units. Changing it does
    /// not reload anything already cached.
    /// </summary>
    [Browsable(false)]
    public int MaxPeriods {
      get {
        return _maxPeriods;
      }
		set {
      _maxPeriods = value;
		}
    }
    #endregion

    #region IComparable
    /// <summary>
    /// Orders areas by AreaGuid. A null argument sorts before any area, and an object of another
    /// type throws ArgumentException.
    /// </summary>
    public int CompareTo(object obj) {
      if (obj == null)
        return 1;

      if (obj.GetType() != GetType())
        throw new ArgumentException("Invalid comparison");

      Area otherArea = (Area)obj;
      return _areaGuid.CompareTo(otherArea._areaGuid);
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Reads one row shaped by SqlSelectArea; maxPeriods must be at least 1.
    /// </summary>
    internal Area(IDataRecord recArea, ForestManager forestManager, int maxPeriods) {
      if (forestManager == null || recArea == null)
        throw new ArgumentNullException();

      if (maxPeriods < 1) {
        throw new ArgumentOutOfRangeException("maxPeriods");
      }

      _forestManager = forestManager;
      _maxPeriods = maxPeriods;

      _description = recArea.GetString((int)DBCol.Description);
      _parent = null; // instantiated on demand in the Parent property
      _areaGuid = recArea.GetGuid((int)DBCol.AreaGuid);
      _parentAreaGuid = recArea.IsDBNull((int)DBCol.ParentAreaGuid) ? null : (Guid?)recArea.GetGuid((int)DBCol.ParentAreaGuid);
      // Column 1 is the Area column (DBCol.Area), read as a float and widened to double.
      _size = recArea.IsDBNull(1) ? null : (double?)recArea.GetFloat(1);
      bool isRoot = recArea.IsDBNull((int)DBCol.IsRoot) == false && recArea.GetBoolean((int)DBCol.IsRoot);
      // An area with no parent guid counts as a root even when its IsRoot column is false or null.
      _isRoot = (_parentAreaGuid == null) || isRoot;
      _hasInventoryYears = recArea.IsDBNull((int)DBCol.HasInventoryYears) == false && recArea.GetBoolean((int)DBCol.HasInventoryYears);
      // Null SamplingType and ImportSource columns map to the enum value 0.
      _samplingType = (SamplingType)(recArea.IsDBNull((int)DBCol.SamplingType) ? 0 : recArea.GetInt32((int)DBCol.SamplingType));
      _importSource = (ImportSourceType)(recArea.IsDBNull((int)DBCol.ImportSource) ? 0 : recArea.GetInt32((int)DBCol.ImportSource));
      // The aggregate date columns seed the date caches; loading the children later replaces them.
      _minDate = recArea.IsDBNull((int)DBCol.MinDate) ? null : (DateTime?)recArea.GetDateTime((int)DBCol.MinDate);
      _maxDate = recArea.IsDBNull((int)DBCol.MaxDate) ? null : (DateTime?)recArea.GetDateTime((int)DBCol.MaxDate);
    }

    internal bool ChildAreasLoaded {
      get {
        return (_areas != null);
      }
    }
    #endregion

    #region Operators
    public double? Size {
      get {
        return _size;
      }
    }

    [Browsable(false)]
    public Guid AreaGuid {
      get {
        return _areaGuid;
      }
    }

    public string Description {
      get {
        return _description;
      }
    }

    /// <summary>
    /// Goes through CompareTo, so a null argument gives 1 and therefore false.
    /// </summary>
    public bool Equals(Area other) {
      return CompareTo(other) == 0;
    }

    /// <summary>
    /// Equals and GetHashCode both depend only on AreaGuid.
    /// </summary>
    public override bool Equals(object obj) {
      return obj is Area && Equals((Area)obj);
    }

    public override int GetHashCode() {
      return _areaGuid.GetHashCode();
    }

    public override string ToString() {
      return Description;
    }
    #endregion

    [Browsable(false)]
    public Area Parent {
      get {
        if(_parentAreaGuid != null) {
          // Fetched once and cached. SetParent can fill the cache beforehand, but a null
          // ParentAreaGuid yields null whatever was set.
          return _parent ?? (_parent = _forestManager.GetArea((Guid)_parentAreaGuid, _maxPeriods));
        }
        return null;
      }
    }

    [Browsable(false)]
    public AreaCollection Children {
      get {
        if (_areas == null)
          loadChildren();
        return _areas;
      }
    }

    private void loadChildren() {
        // _areas must be assigned before the date update. The date helpers read Children, which
        // would call loadChildren again while _areas was still null.
        _areas = _forestManager.GetChildAreas(this, _maxPeriods);
      updateMinAndMaxInventoryYearFromChildAreas();
    }

    /// <summary>
    /// Builds a fresh flattened list on each read: all direct children first, then each child's
    /// whole subtree in turn, loading every level on the way.
    /// </summary>
    [Browsable(false)]
    public AreaCollection AllChildren {
      get {
        AreaCollection allChildren = new AreaCollection();
        allChildren.AddRange(Children);
        foreach (Area child in Children) {
          allChildren.AddRange(child.AllChildren);
        }
        return allChildren;
      }
    }

    [Browsable(false)]
    public IList<TreatmentUnitInfo> TreatmentUnitInfos {
      get {
        return _treatmentUnitInfos ?? (_treatmentUnitInfos = _forestManager.GetTreatmentUnitInfos(this));
      }
    }

    [Browsable(false)]
    public IList<TreatmentUnitInfo> SelectedTreatmentUnitInfos {
      get {
        // Builds a new list on each read, keeping the order of TreatmentUnitInfos.
        return TreatmentUnitInfos.Where(tu => _selectedTreatmentUnitsGuids.Contains(tu.Guid)).ToList();
      }
    }

    [Browsable(false)]
    public IEnumerable<Guid> SelectedTreatmentUnitGuids {
      get {
        return _selectedTreatmentUnitsGuids;
      }
    }

    [Browsable(false)]
    public IEnumerable<Guid> SelectedTreatmentUnitGuidsInInventoryYears {
      get {
        return SelectedTreatmentUnitInfos.Select(i => i.Guid);
      }
    }

    [Browsable(false)]
    public TreatmentUnitCollection TreatmentUnits {
      get {
        if (_treatmentUnits == null) {
            // An area with no units gets an empty collection without any ForestManager load.
            _treatmentUnits = TreatmentUnitCount == 0 ? new TreatmentUnitCollection() : 
                _forestManager.GetTreatmentUnits(this, _maxPeriods).ToCollection();
        }
        return _treatmentUnits;
      }
      
      internal set {
        _treatmentUnits = value;
      }
    }

    [Browsable(false)]
    public TreatmentUnitCollection SelectedTreatmentUnits {
      get {
        // Rebuilt from TreatmentUnits, loading them if needed, whenever the selection has changed
        // since the last read.
        if (_selectedTreatmentUnits == null || _selectionChanged) {
			_selectedTreatmentUnits = TreatmentUnits.Where(tu => _selectedTreatmentUnitsGuids.Contains(tu.TreatmentUnitGuid)).ToCollection();
          _selectionChanged = false;
        }
        return _selectedTreatmentUnits;
      }
    }

    /// <summary>
    /// Checks the direct children by guid first, then recurses, loading child areas at each level
    /// it searches.
    /// </summary>
    public bool Contains(Area area) {
      if (Children.ContainsId(area.AreaGuid)) {
        return true;
      }
      // Recursively search children to see if the area is in child collection
      return Children.Any(child => child.Contains(area));
    }

    public bool IsTreatmentUnitsLoaded() {
      return _treatmentUnits != null;
    }

    public bool IsRoot() {
      return _isRoot;
    }

    [Browsable(false)]
    public int AllTreatmentUnitsCount {
      get {
        // Loads the whole subtree of areas, then adds each descendant's own cached count to this
        // area's count.
        int numTUnits = TreatmentUnitCount;
        AreaCollection allChildAreas = getAllChildAreas();
        return numTUnits + allChildAreas.Sum(a => a.TreatmentUnitCount);
      }
    }

    [Browsable(false)]
    public ForestManager ForestManager {
      get {
        return _forestManager;
      }
    }

    [Browsable(false)]
    public TreatmentUnitCollection AllTreatmentUnits {
      get {
        AreaCollection allChildAreas = getAllChildAreas();
        TreatmentUnitCollection allTreatmentUnits = new TreatmentUnitCollection();
        allTreatmentUnits.AddRange(TreatmentUnits);
        foreach (Area a in allChildAreas) {
          allTreatmentUnits.AddRange(a.TreatmentUnits);
        }
        return allTreatmentUnits;
      }
    }

    [Browsable(false)]
    public IEnumerable<IList<TreatmentUnit>> FetchTreatmentUnitsInBatches(int maxPeriods, int batchSize) {
      Guid? lastGuidLoaded = null;
      while(true) {
        IList<TreatmentUnit> tUnits = _forestManager.GetAllTreatmentUnitsInBatch(this, maxPeriods, lastGuidLoaded, batchSize);
        if (tUnits.Count < batchSize) {
          yield return tUnits;
          break;
        }
        lastGuidLoaded = tUnits.Last().TreatmentUnitGuid;
        yield return tUnits;
      }
    }

    [Browsable(false)]
    public TreatmentUnitInfoCollection AllTreatmentUnitInfos {
      get {
        AreaCollection allChildAreas = getAllChildAreas();
        TreatmentUnitInfoCollection allTreatmentInfoUnits = 
            new TreatmentUnitInfoCollection(TreatmentUnitInfos);
        foreach (Area subArea in allChildAreas) {
          TreatmentUnitInfoCollection temp = 
              new TreatmentUnitInfoCollection(subArea.TreatmentUnitInfos);
          allTreatmentInfoUnits.AddRange(temp);
        }
        return allTreatmentInfoUnits;
      }
    }

    /// <summary>
    /// An iterator, so the subtree load and every unit load happen only as the caller enumerates.
    /// This area's units come first, then each descendant's units in AllAreas order.
    /// </summary>
    public IEnumerable<TreatmentUnit> AllTreatmentUnitsEnumerable {
      get {
        AreaCollection allChildren = getAllChildAreas();
        foreach (TreatmentUnit tUnit in TreatmentUnits) {
          yield return tUnit;
        }
        foreach (Area child in allChildren) {
          foreach (TreatmentUnit tUnit in child.TreatmentUnits) {
            yield return tUnit;
          }
        }
      }
    }

    /// <summary>
    /// Returns every descendant, not just the direct children, loading the child list first if
    /// needed.
    /// </summary>
    private AreaCollection getAllChildAreas() {
      if (_areas == null) {
        loadChildren();
      }
      return _areas.AllAreas;
    }
    #region Friends
    private void onTunitChanged(Guid tUnit, ListChangedType changeType) {
      TreatmentUnitChanged?.Invoke(this, new ItemChangedEventArgs<Guid>(tUnit, changeType));
    }

    private void onAreaChanged() {
      NotifyPropertyChanged(this, new PropertyChangedEventArgs("Areas"));
    }

	[Browsable(false)]
    public Guid? ParentAreaGuid {
      get {
        return _parentAreaGuid;
      }
    }

    /// <summary>
    /// Only marks the caches stale; the selected collection and the date bounds recompute lazily on
    /// their next read.
    /// </summary>
    private void onSelectionChanged() {
      _selectionChanged = true;
      _selectedMinDate = null;
      _selectedMaxDate = null;
    }

    public void SetParent(Area a) {
      _parent = a;
    }

    public bool IsTreatmentUnitSelected(Guid guid) {
      return _selectedTreatmentUnitsGuids.Contains(guid);
    }

    public void ClearSelectedTreatmentUnits() {
      _selectedTreatmentUnitsGuids.Clear();
      onSelectionChanged();
      onAreaChanged();
      onTunitChanged(Guid.Empty, ListChangedType.ItemDeleted);
    }

    public void SelectTreatmentUnits(IEnumerable<TreatmentUnit> tUnits) {
      bool changedSelection = false;
      foreach (TreatmentUnit tUnit in tUnits) {
        // The |= keeps a true from any newly added guid. TreatmentUnitChanged still fires for each
        // unit, even one already selected, but the property change fires only if the set grew.
        changedSelection |= _selectedTreatmentUnitsGuids.Add(tUnit.TreatmentUnitGuid);
        onTunitChanged(tUnit.TreatmentUnitGuid, ListChangedType.ItemAdded);
      }
      if (changedSelection) {
        onSelectionChanged();
        onAreaChanged();
      }
    }

    public void SelectTreatmentUnit(Guid tUnitGuid) {
      if (_selectedTreatmentUnitsGuids.Contains(tUnitGuid))
        return;

      _selectedTreatmentUnitsGuids.Add(tUnitGuid);
      onSelectionChanged();
      onAreaChanged();
      onTunitChanged(tUnitGuid, ListChangedType.ItemAdded);
    }

    public void DeselectTreatmentUnit(Guid tUnitGuid) {
      if (!_selectedTreatmentUnitsGuids.Contains(tUnitGuid))
        return;

      _selectedTreatmentUnitsGuids.Remove(tUnitGuid);
      onSelectionChanged();
      onAreaChanged();
      onTunitChanged(tUnitGuid, ListChangedType.ItemDeleted);
    }

    /// <summary>
    /// Selects every unit info of this area and, recursively, of each child. Each area raises its
    /// own notifications once, even when nothing new was selected.
    /// </summary>
    public void SelectAllTreatmentUnits() {
      foreach(TreatmentUnitInfo info in TreatmentUnitInfos) {
        _selectedTreatmentUnitsGuids.Add(info.Guid);
      }
      foreach (Area child in Children) {
        child.SelectAllTreatmentUnits();
      }
      onSelectionChanged();
      onAreaChanged();
      onTunitChanged(Guid.Empty, ListChangedType.ItemAdded);
    }

    /// <summary>
    /// Drops the loaded units, infos, cached count and selected bounds so they reload from
    /// ForestManager on next access. The selected guids, child areas and the overall date bounds
    /// stay as they are.
    /// </summary>
    public void UnloadTreatmentUnits() {
      _treatmentUnitInfos = null;
      _treatmentUnits = null;
      _selectedTreatmentUnits = null;
      _selectedMinDate = null;
      _selectedMaxDate = null;
      _treatmentUnitCount = null;
    }
    #endregion
    #region ICloneable Members
    /// <summary>
    /// This is a shallow copy, so the clone shares the ForestManager with the original. The
    /// selected-guid set and the child and unit collections are cloned one level deeper.
    /// </summary>
    object ICloneable.Clone() {
      // MemberwiseClone also shares _treatmentUnitInfos, _parent and the event's subscribers with
      // the original.
      Area area = (Area)MemberwiseClone();
      area._selectedTreatmentUnitsGuids = new HashSet<Guid>(_selectedTreatmentUnitsGuids);
      area._areas = (AreaCollection)_areas?.Clone();
      area._treatmentUnits = (TreatmentUnitCollection)_treatmentUnits?.Clone();
      area._selectedTreatmentUnits = (TreatmentUnitCollection)_selectedTreatmentUnits?.Clone();
      return area;
    }
    #endregion
  }
}
