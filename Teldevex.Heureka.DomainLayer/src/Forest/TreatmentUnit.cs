/*
 * Models one simulated stand over a sequence of periods, keeping per-period arrays of results,
 * years, control categories and land use alongside its treatments, prediction units, growth
 * adjusters and correction factors. Grow advances one period and extends every array through
 * IncreaseMaxPeriod when the end is reached, while Back and Reset rewind to an earlier period,
 * clear later state and reapply stored growth adjusters. Before and after forest data for the
 * current period are built lazily by updateBefore, cached, and dropped by UpdateBefore, Grow and
 * rewinding. Prediction units load on demand through the forest manager and can be merged into
 * site-based categories that take over from the merge period onward.
 */
using Microsoft.SqlServer.Types;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.LandUse;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using DotSpatial.Data;
using System.IO;

namespace Teldevex.Heureka.DomainLayer.Forest {
    /// <summary>
    /// Represents a treatment unit in Heureka. One treatment unit maps to one simulation unit.
    /// </summary>
    [HelpPage("TreatmentUnit_Results", HelpPageType.Help), Description("Treatment Unit")]
    public sealed class TreatmentUnit : ICloneable, IComparable<TreatmentUnit>, IEquatable<TreatmentUnit> {
        #region Member variables

        // Instance specific data shall be added here
        private SortedDictionary<DateTime, TrialSerieRevision> _trialSerieRevisions = new SortedDictionary<DateTime, TrialSerieRevision>();
        /// <summary>
        /// Adjusters keyed by the period they were added in, plus key -1 for initial adjusters from
        /// AddInitialAdjuster. Rewinding removes every key at or above the new current period, so
        /// the -1 entries survive any rewind. AdjustGrowth walks all keys, not only the current
        /// period's.
        /// </summary>
        private Dictionary<int, List<IGrowthAdjuster>> _growthAdjusters;
        private double _impediment;
        /// <summary>
        /// Periods reserved for intensive fertilization, in insertion order and without duplicates.
        /// The last element is what LastReservationForIntensiveFertilization reports, and rewinding
        /// drops entries at or after the target period.
        /// </summary>
        private List<int> _reservedForIntensiveFertilization = new List<int>();

        /// <summary>
        /// Null means not yet loaded: IsPredictionUnitsLoaded tests this field, and the
        /// PredictionUnits getter asks the forest manager to fill it when null.
        /// </summary>
        private PredictionUnitCollection _predictionUnits;
        private PredictionUnitInfo[] _predictionUnitInfos;
        /// <summary>
        /// When set, the PredictionUnits getter returns this merged set instead of the originals
        /// while CurrentPeriod is at or after _mergedPredictionUnitFirstPeriod. Setting
        /// CurrentPeriod below that period discards it.
        /// </summary>
        private PredictionUnitCollection _mergedPredictionUnits;
        private int _mergedPredictionUnitFirstPeriod;
        /// <summary>
        /// Category grouping cached by the first call to categorizePredictionUnits and reused by
        /// later merges, so category Guids stay stable between merges. A clone starts with null
        /// here.
        /// </summary>
        private Dictionary<Guid, IList<PredictionUnit>> _predUnitCategories;
        private TreatmentCollection _treatments;
        /// <summary>
        /// Null for units built by the import constructors; lazy loading of owning area, prediction
        /// units and infos then falls back or does nothing.
        /// </summary>
        private readonly ForestManager _forestManager;
        /// <summary>
        /// Cached after and before data for the current period. For a period with no separate after
        /// state, updateBefore makes _after the same object as _before, and cloning keeps that
        /// shared reference.
        /// </summary>
        private ForestData _after;
        private ForestData _before;
        /// <summary>
        /// One Result per period, length MaxPeriod. Entries can be null until GetResult, Grow,
        /// updateBefore or UpdateAfter creates them.
        /// </summary>
        private Result[] _results;
        /// <summary>
        /// Simulation year of each period. A 0.0 entry after the current period means not yet set;
        /// GetYear fills such entries from PeriodHandler and rewinding resets them to 0.0.
        /// </summary>
        private double[] _year;
        private Area _owningArea;
        private SiteData _siteData;
        private TreatmentUnitType _treatmentUnitType;
        private CorrectionFactorDictionary _correctionFactors; //Correction factors for regeneration delay and number of seedlings fertilized (damage restoration)
        private CorrectionFactorDictionary _overstoreyCorrectionFactors;
        private CorrectionFactorDictionary _retentionCorrectionFactors;
        private IControlCategory[] _controlCategoryArray;
        private LandUsePeriod[] _landUseArray;
        private ForestDomain _forestDomain;
        private FellingYears _parentAreaProgram;
        /// <summary>
        /// Explicit color set through the CheckerboardColor setter; while null, the getter derives
        /// a color from the sibling link.
        /// </summary>
        private CheckerboardColor? _checkerboardColor;
        private int _currentPeriod;
        private double _areaFactor;

        #endregion Member variables

        #region Public properties

        [Browsable(false)]
        public int LastCheckerboardTreatmentPeriod { get; set; } = -1;

        [Browsable(false)]
        public TreatmentUnit CheckerboardSibling { get; set; }

        [Browsable(false)]
        public bool CheckerboardChild { get; set; }

        /// <summary>
        /// An explicitly set color wins. Otherwise a unit that has a sibling and was not merged
        /// from a checkerboard is Black if it is the parent and White if it is the child; every
        /// other unit is None.
        /// </summary>
        public CheckerboardColor CheckerboardColor {
            get {
                if (_checkerboardColor.HasValue) {
                    return _checkerboardColor.Value;
                }
                if (!MergedFromCheckerboard && CheckerboardSibling != null) {
                    if (!CheckerboardChild) {
                        return CheckerboardColor.Black;
                    } else {
                        return CheckerboardColor.White;
                    }
                }
                return CheckerboardColor.None;
            }
            set {
                _checkerboardColor = value;
            }
        }

        [Browsable(false)]
        public bool MergedFromCheckerboard { get; set; }

        [Browsable(false)]
        public int CheckerboardPeriodDelay { get; set; }

        /// <summary>
        /// This constructor is only used in import.
        /// </summary>
        public TreatmentUnit(int maxPeriods, double area, string description)
            : this(maxPeriods) {
            // AreaFactor and the initial values all start equal to the given area, and the unit
            // gets a fresh Guid that is also its original Guid. No forest manager is set here, so
            // the empty prediction unit collection counts as loaded and nothing is fetched later.
            Area = area;
            OriginalArea = area;
            AreaFactor = Area;
            InitialArea = Area;
            InitialAreaFactor = AreaFactor;
            Description = description;
            TreatmentUnitGuid = Guid.NewGuid();
            OriginalTreatmentUnitGuid = TreatmentUnitGuid;
            _predictionUnits = new PredictionUnitCollection();
        }

        /// <summary>
        /// Same as the import constructor, with the stand object attached afterwards.
        /// </summary>
        public TreatmentUnit(int maxPeriods, double size, string description, StandObjectData standObject)
            : this(maxPeriods, size, description) {
            this.StandObjectData = standObject;
        }
        /// <summary>
        /// The first read runs the full InitializePredictionUnits with tree reinitialization, which
        /// also resets period-0 tree ages and residual arrays, and that method ends by creating the
        /// site data.
        /// </summary>
        [Browsable(false)]
        public SiteData SiteData {
            get {
                if (_siteData == null) {
                    InitializePredictionUnits();
                }
                return _siteData;
            }
        }

        /// <summary>
        /// Exposes the live dictionary, so changes through it affect this unit directly.
        /// </summary>
        [Browsable(false)]
        public SortedDictionary<DateTime, TrialSerieRevision> TrialSerieRevisionDictionary {
            get { return _trialSerieRevisions; }
        }
        [Browsable(false)]
        public List<TrialSerieRevision> TrialSerieRevisions {
            get {
                return new List<TrialSerieRevision>(TrialSerieRevisionDictionary.Values);
            }
        }

        [Browsable(false)]
        internal void AddTrialSerieRevision(TrialSerieRevision newRevision) {
            if (!_trialSerieRevisions.ContainsKey(newRevision.RevisionDate)) {
                _trialSerieRevisions.Add(newRevision.RevisionDate, newRevision);
            }
        }
        [Browsable(false)]
        public int FirstEstablishedForestPeriod(int firstPeriod, int lastPeriod) {
            for (int i = firstPeriod; i < lastPeriod; i++) {
                if (GetBefore(i).IsEstablishedForest) {
                    return i;
                }
            }
            return -1;
        }

        [Browsable(false)]
        public CorrectionFactorDictionary CorrectionFactors {
            get { return _correctionFactors; }
            set { _correctionFactors = value; }
        }

        [Browsable(false)]
        public CorrectionFactorDictionary OverstoreyCorrectionFactors {
            get { return _overstoreyCorrectionFactors; }
            set { _overstoreyCorrectionFactors = value; }
        }

        [Browsable(false)]
        public CorrectionFactorDictionary RetentionCorrectionFactors {
            get { return _retentionCorrectionFactors; }
            set { _retentionCorrectionFactors = value; }
        }

        public PlotTypes GetPlotTypes() {
            return GetPlotTypes(CurrentPeriod);
        }

        /// <summary>
        /// Combines the plot type flags of every prediction unit's before state at the given period
        /// with bitwise OR, starting from Unknown. Iteration goes through PredictionUnits, so
        /// merged units are used when merging is active.
        /// </summary>
        public PlotTypes GetPlotTypes(int period) {
            var result = PlotTypes.Unknown;
            
            //If this happens, then it is probably because the TU has been created by a Copy function
            //Then we should use GetPlotTypesAfter above instead of this function!
            if (_predictionUnits == null || _predictionUnits.Count == 0) {
                return result;
            }

            foreach (var pu in PredictionUnits) {
                result |= pu.BeforeArray[period].PlotType;
            }
            return result;
        }

        /// <summary>
        /// Same combination as GetPlotTypes, but over the after state of each prediction unit.
        /// </summary>
        public PlotTypes GetPlotTypesAfter(int period) {
            var result = PlotTypes.Unknown;
            
            //If this happens, then it is probably because the TU has been created by a Copy function
            //Then we should use GetPlotTypes above instead of this function!
            if (_predictionUnits == null || _predictionUnits.Count == 0) {
                return result;
            }

            foreach (var pu in PredictionUnits) {
                result |= pu.AfterArray[period].PlotType;
            }
            return result;
        }

        [Browsable(false)]
        public StandObjectData StandObjectData { get; set; }

        [Browsable(false)]
        public StandRegisterColumnAlias StandRegisterColumnAlias { get; set; }

        [Browsable(false)]
        public TreatmentUnitExternalData TreatmentUnitExternalData { get; set; }

        [Browsable(false)]
        public Dictionary<TreatmentProposalSource, TreatmentProposalCollection> TreatmentProposals { get; private set; }

        /// <summary>
        /// Period to calculate after-values for when treatment proposals are used in the simulation.
        /// </summary>
        [Browsable(false)]
        public int AfterProposalsStartPeriod { get; set; }

        /// <summary>
        /// Fetched once from the forest manager by AreaGuid and MaxPeriod; without a manager it
        /// stays whatever was set, possibly null.
        /// </summary>
        [Browsable(false)]
        public Area OwningArea {
            get {
                if (_owningArea == null && _forestManager != null) {
                    _owningArea = _forestManager.GetArea(AreaGuid, MaxPeriod);
                }
                return _owningArea;
            }
            set {
                _owningArea = value;
            }
        }

        [Browsable(false)]
        public Area RootArea {
            get {
                Area area = OwningArea;
                while (area != null && (!area.IsRoot() && area.Parent != null)) {
                    area = area.Parent;
                }
                return area;
            }
        }

        [Browsable(false)]
        public PointD? PolygonCenter { get; private set; }

        /// <summary>
        /// In the case of a TU having been split from another, this is the TreatmentUnitGUID it was split from.
        /// </summary>
        [Browsable(true)]
        public Guid? ParentTreatmentUnitGuid { get; set; }

        [Browsable(true)]
        public SetAsideType SetAsideType { get; set; }

        [Browsable(false)]
        public FellingYears ParentAreaFellingYears {
            get { return _parentAreaProgram; }
            set { _parentAreaProgram = value; }
        }

        [Browsable(false)]
        public double NCFractionOfParent { get; set; }
        public TreatmentUnitType TreatmentUnitType {
            get { return _treatmentUnitType; }
            set { _treatmentUnitType = value; }
        }

        /// <summary>
        /// GUID of the 'Area' object that contains the simulated stand
        /// </summary>
        [Browsable(false)]
        public Guid AreaGuid { get; private set; }

        [Browsable(false)]
        public ForestData After {
            get {
                if (_after == null) {
                    updateBefore();
                    Debug.Assert(_after != null);
                }
                return _after;
            }
        }

        [Browsable(false)]
        public ForestData Before {
            get {
                if (_before == null) {
                    updateBefore();
                    Debug.Assert(_before != null);
                }
                return _before;
            }
        }

        [Browsable(false)]
        public bool IsImpedimentOnly {
            get {
                return this.SiteData.ImpedimentFraction >= 1.0;
            }
        }

        [Browsable(false)]
        public ForestData GetAfter(int period) {
            if (period == CurrentPeriod && _after == null) {
                updateBefore();
            }
            return (ForestData)_results[period].After(typeof(ForestData))[0];
        }
        [Browsable(false)]
        public ForestData GetBefore(int period) {
            if (period == CurrentPeriod && _before == null) {
                updateBefore();
            }            
            return (ForestData)_results[period].Before(typeof(ForestData))[0];
        }

        /// <summary>
        /// Area in hectares (should this be the total area or the productive area?)
        /// </summary>
        [Description("Produtive area for treatment unit"), Unit("ha"), NumberOfDecimals(5)]
        public double Area { get; set; }

        [Browsable(false), Unit("ha")]
        public double OriginalArea { get; set; }

        /// <summary>
        /// Gets or sets the area adjusted to be adjusted such that the combined area of the current treatment unit and all superior treatment units sums to the total treatment area 
        /// This is the adjusted area in each year in the period.    
        /// e.g if total initial data in FMI is 180 and 190 for 20071108 and 20081108, respectively, with the project start year (import year) 20081108, then it will be 190 (not 180).
        /// In such a case the data of 2007 will be excluded.
        /// if larger area then adjust to 180
        /// WHY??? BECAUSE NO DATA FOR 2008 NOT IN PROJECT INDICATES NO CHANGE FROM 2007 DATASET THAT IS in project HENCE 2007 DATA IS MOVED TO 2008), SINCE ORIGINAL BEFORE AREA IN HEUREKA IS ALWAYS SMALLER THAN OR EQUAL TO THE INITIAL IN FMI
        /// </summary>
        /// <value>The area factor in ha.</value>
        [Description("Representative productive area, adjusted for number of inventory years in simulation, in ha"), Unit("ha"), NumberOfDecimals(5)]
        public double AdjustedAreaFactor {
            get {
                return AreaFactor / NumYears;
            }
            set {
                AreaFactor = value * NumYears;
            }
        }

        /// <summary>
        /// Gets the area factor not adjusted for the number of simulations years (= AdjustedAreaFactor * NumYears).
        /// </summary>
        /// <value>The area factor in ha.</value>
        [Description("Representative productive area not adjusted for number of inventory years in simulation, ha"), Unit("ha"), NumberOfDecimals(5)]
        public double AreaFactor {
            get {
                return _areaFactor;
            }
            private set {
                _areaFactor = value;
            }
        }

        [Browsable(false), Unit("ha")]
        internal double InitialArea { get; set; }

        [Browsable(false), Unit("ha")]
        internal double InitialAreaFactor { get; set; }

        public bool IsSetAside {
            get {
                return _treatmentUnitType == TreatmentUnitType.NatureConservation;
            }
        }

        [Browsable(false)]
        public bool IsPredictionUnitsLoaded {
            get {
                return _predictionUnits != null;
            }
        }

        /// <summary>
        /// Moving below the merge start discards the merged prediction units so the originals are
        /// used again; moving forward again does not restore them.
        /// </summary>
        [Browsable(false)]
        public int CurrentPeriod {
            get {
                return _currentPeriod;
            }
            set {
                _currentPeriod = value;
                if (value < _mergedPredictionUnitFirstPeriod) {
                    _mergedPredictionUnits = null;
                }
            }
        }

        /// <summary>
        /// Number of years in simulation, the weighting factor
        /// </summary>
        private int NumYears {
            get {
                return (_forestManager == null || _owningArea == null || !_owningArea.HasInventoryYears)
                    ? 1
                    : _forestManager.MaxYear - _forestManager.MinYear + 1;
            }
        }

        [Browsable(false), Unit("ha")]
        public double InitialAdjustedAreaFactor {
            get {
                return InitialAreaFactor / NumYears;
            }
        }

        [Browsable(false)]
        public int MaxPeriod { get; private set; }
        [Browsable(false)]
        public int StartPeriod { get; set; }
        [Browsable(false)]
        public int PlanningHorizon { get; set; }
        [Browsable(false)]
        public TreatmentModel.TreatmentManagement ManagementSystem { get; set; }

        /// <summary>
        /// Ownership associated with the primary 'Area'
        /// </summary>
        public OwnerType OwnerType { get; private set; }
        [DisplayName("Inventory Date"), DisplayNameShort("InventoryDate")]
        public DateTime Date { get; private set; }
        public bool IsSamplePlot { get; private set; }
        [Browsable(false)]
        public bool IsCircular { get; private set; }

        /// <summary>
        /// The setter rejects values outside 0 to 1. InitializePredictionUnits writes the field
        /// directly with an area-weighted fraction that already lies in that range.
        /// </summary>
        [Description("Impediment proportion of total area (0-1)")]
        public double Impediment {
            get { return _impediment; }
            set {
                if (value < 0 || value > 1) {
                    throw new ArgumentOutOfRangeException("Impediment must be between 0 and 1");
                }
                _impediment = value;
            }
        }

        [Browsable(false)]
        public bool HasDeadTrees {
            get { return _predictionUnits.Any(p => p.DeadTrees.Count > 0); }
        }

        [Browsable(true)]
        public Guid TreatmentUnitGuid { get; private set; }

        /// <summary>
        /// This property holds the GUID of the treatment unit from which this one originates.
        /// For a normal treatment unit, this will be the same as the TreatmentUnitGUID property
        /// but for treatment units that are in different branches of a DecisionTreeProject, this returns
        /// the guid of the branch-point treatment unit.
        /// </summary>
        public Guid OriginalTreatmentUnitGuid { get; set; }

        [DisplayName("TreatmentUnitDescription"), DisplayNameShort("TreatmentUnitDescription")]
        public string Description { get; set; }
        public string OwningAreaDescription {
            get {
                return (_owningArea != null) ? _owningArea.Description : string.Empty;
            }
        }
        [Browsable(false)]
        public PredictionUnitCollection PredictionUnits {
            get {
                if (_mergedPredictionUnits != null && CurrentPeriod >= _mergedPredictionUnitFirstPeriod) {
                    return _mergedPredictionUnits;
                }
                LoadPredictionUnitsIfRequired();
                return _predictionUnits;
            }
        }
        [Browsable(false)]
        public PredictionUnitInfo[] PredictionUnitInfos {
            get {
                if (_predictionUnitInfos == null) {
                    _predictionUnitInfos = getPredictionUnitInfos();
                }
                return _predictionUnitInfos;
            }
        }

        /// <summary>
        /// Without a forest manager the infos are built from the in-memory prediction units; with
        /// one they are queried by TreatmentUnitGuid.
        /// </summary>
        private PredictionUnitInfo[] getPredictionUnitInfos() {
            if (_forestManager == null) {
                return new List<PredictionUnitInfo>(PredictionUnits.Select(p => new PredictionUnitInfo(p.PredictionUnitGuid, p.DataOrigin))).ToArray();
            }
            return _predictionUnitInfos = new List<PredictionUnitInfo>(_forestManager.GetPredictionUnitInfos(TreatmentUnitGuid)).ToArray();
        }

        [Browsable(false)]
        public TreatmentCollection Treatments {
            get { return _treatments; }
        }

        /// <summary>
        /// Converts years to whole months by truncation: 2.5 years adds 30 months, while 0.04 years
        /// adds none.
        /// </summary>
        public DateTime DateForPeriod(double years) {
            return Date.AddMonths((int)(12.0 * years));
        }

        [Browsable(false)]
        public DateTime CurrentDate {
            get { return DateForPeriod(GetYear(CurrentPeriod)); }
        }

        /// <summary>
        /// Entries for periods not yet grown into are null, and the control table helpers below
        /// need a non-null category.
        /// </summary>
        [Browsable(false)]
        public IControlCategory GetTreatmentControlCategory(int period) {
            return _controlCategoryArray[period];
        }

        public ProductionModelControlTable GetProductionModelControlTable(int period) {
            return GetTreatmentControlCategory(period).GetControlTable<ProductionModelControlTable>();
        }

        public TreatmentModelControlTable GetTreatmentModelControlTable(int period) {
            return GetTreatmentControlCategory(period).GetControlTable<TreatmentModelControlTable>();
        }

        [Browsable(false)]
        public IControlCategory TreatmentControlCategory {
            get { return _controlCategoryArray[CurrentPeriod]; }
            set { _controlCategoryArray[CurrentPeriod] = value; }
        }

        [Browsable(false)]
        public IControlCategory[] TreatmentControlCategoryArray {
            get { return _controlCategoryArray; }
        }
		
        [Browsable(false)]
        public LandUsePeriod[] LandUseArray {
            get { return _landUseArray; }
        }		

        [Browsable(false)]
        public ForestDomain ForestDomain {
            get { return _forestDomain; }
            set { _forestDomain = value; }
        }

        /// <summary>
        /// The zero-based index of the forest domain in the forest domain template is saved to the database
        /// and used when this information is to be communicated to a server operating on a different forest domain template.
        /// </summary>
        [Description("Number of forest domain. Number is given by position in forest domain template"), DisplayName("Forest Domain"), ForestDomainLookUp]
        public int ForestDomainNo {
            get {
                return _forestDomain != null ? _forestDomain.DomainNo : -1;
            }
        }

        [Browsable(false)]
        public Result Result {
            get { return _results[CurrentPeriod]; }
        }

        public Result GetResult(int period) {
            // Creates and stores a Result for the period when the slot is empty, so later calls
            // return the same object.
            return _results[period] ?? (_results[period] = new Result(this, period));
        }

        public IList<Result> GetResults() {
            return _results;
        }

        public List<Result> CopyResults(IList<Type> resultTypes) {
            // Makes sure the current period's before data has been computed, so the copy includes
            // it.
            if (_before == null) {
                updateBefore();
            }
            // now return a deep-copy of the _results array
            // do not include results before StartPeriod
            Result[] results;
            // With a non-zero StartPeriod the earlier periods are dropped. For example, with 10
            // results and StartPeriod 3, the seven results at periods 3 to 9 are passed on.
            if (StartPeriod == 0) {
                results = _results;
            } else {
                // Figure out how many _valid_ results we have
                results = new Result[_results.Length - StartPeriod];
                // Just copy the references. They will be cloned before being added to the drum
                for (int i = 0; i < results.Length; ++i) {
                    results[i] = _results[i + StartPeriod];
                }
            }
            return Result.CreateCopyOfResults(this, results, resultTypes);
        }

        public void ClearResults() {
            // Keeps the array length but empties every slot; GetResult or updateBefore recreate
            // entries when needed.
            for (int i = 0; i < _results.Length; i++) {
                _results[i] = null;
            }
        }

        /// <summary>
        /// Replaces the whole array with a fresh Result for every period up to MaxPeriod,
        /// discarding any earlier results.
        /// </summary>
        public void GenerateResults() {
            // Now setup the results array
            _results = new Result[MaxPeriod];
            for (int i = 0; i < MaxPeriod; i++) {
                _results[i] = new Result(this, i);
            }
        }

        [Browsable(false)]
        public bool IsReservedForIntensiveFertilization() {
            if (_reservedForIntensiveFertilization.Count == 0) {
                return false;
            }
            var period = LastReservationForIntensiveFertilization;

            var lastFertilizationIndex = _treatments.Find(TreatmentType.Fertilization, TreatmentType.FinalFelling);
            int elapsedSinceFertilization = -1;
            if (lastFertilizationIndex > -1) {
                elapsedSinceFertilization = CurrentPeriod - lastFertilizationIndex;
                if (period <= elapsedSinceFertilization) {
                    return false;
                }
            }

            var lastFinalFellingIndex = _treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            if (lastFinalFellingIndex == -1) {
                return true;
            }
            int elapsedSinceFinalFelling = CurrentPeriod - lastFinalFellingIndex;
            return period >= elapsedSinceFinalFelling;
        }

        [Browsable(false)]
        public int LastReservationForIntensiveFertilization {
            get {
                return (_reservedForIntensiveFertilization.Count > 0)
                           ? _reservedForIntensiveFertilization[_reservedForIntensiveFertilization.Count - 1]
                           : -1;
            }
        }

        /// <summary>
        /// Adding the same period twice has no effect.
        /// </summary>
        public void ReserveForIntensiveFertilization() {
            if (!_reservedForIntensiveFertilization.Contains(CurrentPeriod)) {
                _reservedForIntensiveFertilization.Add(CurrentPeriod);
            }
        }

        public bool ReservedForIntensiveFertilizationAtPeriod(int period) {
            return _reservedForIntensiveFertilization.Contains(period);
        }

        public void RemoveReservationsForIntensiveFertilization(int period) {
            // Walks backwards so that RemoveAt does not shift entries that have not been checked
            // yet; every reservation at or after the given period is removed.
            for (int i = _reservedForIntensiveFertilization.Count - 1; i >= 0; --i) {
                if (_reservedForIntensiveFertilization[i] >= period) {
                    _reservedForIntensiveFertilization.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Initial adjusters are kept under key -1, which rewinding never removes.
        /// </summary>
        public void AddInitialAdjuster(IGrowthAdjuster growthAdjuster) {
            if (!_growthAdjusters.ContainsKey(-1)) {
                _growthAdjusters.Add(-1, new List<IGrowthAdjuster>());
            }
            _growthAdjusters[-1].Add(growthAdjuster);
        }

        /// <summary>
        /// Adjusters are stored under the current period, so rewinding to that period or earlier
        /// removes them.
        /// </summary>
        public void AddGrowthAdjuster(IGrowthAdjuster growthAdjuster) {
            if (!_growthAdjusters.ContainsKey(CurrentPeriod)) {
                _growthAdjusters.Add(CurrentPeriod, new List<IGrowthAdjuster>());
            }
            _growthAdjusters[CurrentPeriod].Add(growthAdjuster);
        }

        public void ClearGrowthAdjusters() {
            _growthAdjusters.Clear();
        }

        public void RemoveRetainedStatusOnTrees() {
            // Iterates PredictionUnits, so merged units are converted when merging is active; only
            // trees in TreesOnly carrying the Retained type are changed.
            foreach (var pu in PredictionUnits) {
                foreach (var t in pu.Trees.TreesOnly.Where(t => t.IsTypeOf(TreeType.Retained))) {
                    // convert back to the original tree type by subtracting 8
                    t.TreeType = (TreeType)((int)t.TreeType - 8);
                }
            }
        }
        public void Grow() {
            // At the last slot the arrays grow by exactly one period before advancing. For
            // example, MaxPeriod 4 and CurrentPeriod 3 leads to IncreaseMaxPeriod(5) and then
            // CurrentPeriod 4.
            if (CurrentPeriod + 1 >= MaxPeriod) {
                IncreaseMaxPeriod(MaxPeriod + 1);
            }
            CurrentPeriod = CurrentPeriod + 1;
            // The new period's year is the previous year plus five, regardless of PeriodHandler;
            // the control category carries over from the previous period.
            _year[CurrentPeriod] = _year[CurrentPeriod - 1] + 5.0;
            _controlCategoryArray[CurrentPeriod] = _controlCategoryArray[CurrentPeriod - 1];
            _results[CurrentPeriod] = new Result(this, CurrentPeriod);
            // Clearing both caches makes the next Before or After read rebuild data for the new
            // period. The prediction units grow only after the unit's own arrays are ready.
            _before = null;
            _after = null;

            foreach (var pu in PredictionUnits) {
                pu.Grow();
            }
        }

        public double GetYear(int period) {
            //Called with -5 in AdjustFunction for retainedtreeremover
            if (period < 0)  {
                // Negative periods map to multiples of five years, so period -1 gives -5.0.
                return period * 5.0;
            }
            // Only future years still at 0.0 are filled. Every PeriodHandler period beyond the
            // current one is written, up to and including the first one at or past the requested
            // period; years at or before the current period are returned as stored.
            if (period > CurrentPeriod && _year[period] == 0.0)  {
                foreach (var pper in PeriodHandler.GetPeriods()) {
                    if (pper.Period > CurrentPeriod) {
                        _year[pper.Period] = pper.TreatmentYear;
                    }
                    if (pper.Period >= period) {
                        break;
                    }
                }
            }
            return _year[period];
        }

        [Browsable(false)]
        public int Generation {
            get {
                return GetGeneration(CurrentPeriod);
            }
        }

        /// <summary>
        /// Counts periods before the given one whose treatments include a final felling not
        /// originating from the database, starting from 1. For example, such a felling in period 2
        /// gives generation 2 for period 5 but still 1 for period 2.
        /// </summary>
        public int GetGeneration(int period) {
            int generation = 1; //First generation is 1 (instead of 0)
            for (int i = 0; i < _treatments.Count && i < period; i++) {
                if (_treatments[i].Any(t => TreatmentCollection.IsFinalFelling(t.TreatmentType) && !(t.DataBaseOrigin))) {
                    generation++;
                }
            }
            return generation;
        }

        public int GetPeriodForYear(double year, bool pMidth = false) { 
            // Adds period lengths until the running sum passes the year and returns the period
            // whose interval contains it. With years {0,5,10,15} and year 7, period 0 brings the
            // sum to 5, period 1 to 10, so 1 is returned; a year of exactly 5 also returns 1.
            int period = -1;
       
            double intervalSum = 0.0;
            while (intervalSum <= year) {
                period += 1;
                double len = 5;
                // Beyond the known years each period counts as five years. In the default mode a
                // zero or negative length also becomes five, while in midpoint mode period 0 keeps
                // its zero length.
                if (_year.Length > period + 1) {
                    //Always calculate the extra year to have length for last year
                    len = getPeriodLengthForPeriod(period, pMidth);
                    if (!(pMidth && period <= 0)) {
                       
                        if (len <= double.Epsilon) {
                            len = 5;
                        }
                    }
                }
                intervalSum += len;
            }
            return period;
        }

        public int GetPeriodForYearOffset(double yearOffset, bool pMidth = false) {
            // Finds the period relative to the current period's year.
            return GetPeriodForYear(Year + yearOffset, pMidth);
        }
        public IList<IGrowthAdjuster> GetGrowthAdjusters(int period) {
            // Returns the stored list itself, so additions to it are kept; for a period without
            // adjusters a new empty list is returned that is not stored.
            List<IGrowthAdjuster> lIGrowthAdjusterList = null;
            if (_growthAdjusters.TryGetValue(period, out lIGrowthAdjusterList)) {
                return lIGrowthAdjusterList;
            }
            return new List<IGrowthAdjuster>();
        }

        [Browsable(false)]
        public double Year {
            get { return _year[CurrentPeriod]; }
            internal set { _year[CurrentPeriod] = value; }
        }

        [Browsable(false)]
        public double PeriodLength {
            get {
                return GetPeriodLength(CurrentPeriod);
            }
        }

        /// <summary>
        /// Minimum regeneration age in years, from start of the simulation (before values)
        /// </summary>
        [Browsable(false)]
        [Obsolete()]
        [ObsoleteInitialState("InitialState_ForestData", "InitialMinFinalFellingAge")]
        public double MinFinalFellingAge {
            get {
                // Uses the regeneration species of period 0's before data and, when period 0 has a
                // control category, its treatment model control table.
                SpeciesGroupCode regenerationSpecies = GetBefore(0).RegenerationSpecies;
                if (_controlCategoryArray[0] != null) {
                    TreatmentModelControlTable tmct = _controlCategoryArray[0].GetControlTable<TreatmentModelControlTable>();
                    return MinimumFinalFellingAge.GetBaseMinimumFinalFellingAge(this, tmct, regenerationSpecies);
                } else {
                    return MinimumFinalFellingAge.GetBaseMinimumFinalFellingAge(this, regenerationSpecies);
                }
            }
        }

        /// <summary>
        /// Length of the step leading into the period, year[period] minus year[period-1]. Period 0,
        /// periods past the array and non-positive differences, such as unset future years, all
        /// give five. With years {0,5,8}, period 2 has length 3.
        /// </summary>
        public double GetPeriodLength(int period) {
            //Default fixed period
            if (period == 0) {
                return 5.0;
            }
            if (_year.Length <= period) {
                return 5.0;
            }
            double periodLength = _year[period] - _year[period - 1];
            if (periodLength <= 0.0) {
                return 5.0;
            }
            return periodLength;
        }

        /// <summary>
        /// Unlike GetPeriodLength, this is the forward step year[period+1] minus year[period], so
        /// with years {0,5,8} period 1 gives 3. It throws when the next year is outside the array,
        /// and midpoint mode recurses through all earlier periods.
        /// </summary>
        private double getPeriodLengthForPeriod(int period, bool midth = false) {
            if (period + 1 >= _year.Length) {
                throw new Exception("Can't get period length for periods not yet calculated");
            }
            if (midth && period == 0) {
                // This period is only half a period - not a full length period.
                return 0.0;
            }
            if (midth) {
                //Length for middle of last
                var lastPLen = getPeriodLengthForPeriod(period - 1, true);
                return (2 * _year[period]) - ((2 * _year[period - 1]) + lastPLen);
            }
            return _year[period + 1] - _year[period];
        }

        public int FindPeriod(double year) {
            // Negative years step back five years per period: -5 gives -1 and -10 gives -2.
            if (year < 0) {
                int p = - 1;
                while (year <= -5.001) {
                    p--;
                    year += 5.0;
                }
                return p;
            } else {
                // Non-negative years are found in the half-open intervals between consecutive
                // stored years up to the current period; years at or after the current period's
                // year give the current period. With years {0,5,10} and current period 2, year 7
                // gives 1 and year 12 gives 2.
                for (int period = 1; period <= CurrentPeriod; ++period) {
                    if (year >= _year[period - 1] && year < _year[period]) {
                        return period - 1;
                    }
                }
                return CurrentPeriod;
            }
        }

        /// <summary>
        /// Runs every stored growth adjuster whose BeforeTreatment matches the argument. Of all
        /// OverstoreyRemover instances, only the one with the greatest RemovalYear runs. On ties
        /// the first one found wins. If none has a RemovalYear above -1, no remover runs at all.
        /// </summary>
        public void AdjustGrowth(bool before) {
            // Starting at -1 means a remover is chosen only if its RemovalYear is above -1; the
            // strict comparison keeps the first one found on ties.
            double lMaxRemovalYear = -1;
            TreatmentModel.FinalFelling.OverstoreyRemover lMaxRTR = null;
            foreach (var list in _growthAdjusters.Values) {
                foreach (var adj in list) {
                    var rt = adj as TreatmentModel.FinalFelling.OverstoreyRemover;
                    if (rt == null) {
                        continue;
                    }
                    if (rt.RemovalYear > lMaxRemovalYear) {
                        lMaxRemovalYear = rt.RemovalYear;
                        lMaxRTR = rt;
                    }
                }
            }

            foreach (var list in _growthAdjusters.Values) {
                foreach (var adj in list) {
                    // Non-selected removers are skipped before the before/after filter, so only
                    // one remover can take part in either pass.
                    if ((adj is TreatmentModel.FinalFelling.OverstoreyRemover) && !(adj == lMaxRTR)) {
                        continue;
                    }
                    if (adj.BeforeTreatment != before) {
                        continue;
                    }
                    // A false return means the adjuster made no change, so no cached data is
                    // refreshed for it.
                    if (!adj.AdjustGrowth(this)) {
                        continue;
                    }
                    // After each successful adjustment the trees and this unit's cached results
                    // are refreshed before the next adjuster runs, so later adjusters see the
                    // updated state.
                    if (before) {
                        foreach (var pred in PredictionUnits) {
                            pred.Trees.UpdateBefore();
                        }
                        UpdateBefore();
                    } else {
                        foreach (var pred in PredictionUnits) {
                            pred.Trees.UpdateAfter();
                        }
                        UpdateAfter();
                    }
                }
            }
        }

        /// <summary>
        /// Rewinds to an earlier period and also removes treatments from that period on.
        /// </summary>
        public void Back(int newPeriod) {
            back(newPeriod, true);
        }

        /// <summary>
        /// Rewinds prediction units and results but leaves the treatment collection as it is, and
        /// skips reapplying growth adjusters.
        /// </summary>
        internal void BackWithoutRemovingTreatments(int newPeriod) {
            back(newPeriod, false);
        }

        private void back(int newPeriod, bool backTreatments, bool reset = false) {
            // The target must lie between 0 and the current period. Rewinding before StartPeriod
            // resets it to 0, and AfterProposalsStartPeriod is pulled back to the target period.
            if (newPeriod < 0 || newPeriod > CurrentPeriod) {
                throw new HeurekaModelErrorException(string.Format("Attempt to change to an invalid period ({0}) for Treatment unit {1}", newPeriod, Description));
            }
            if (newPeriod < StartPeriod) {
                StartPeriod = 0;
            }
            if (newPeriod < AfterProposalsStartPeriod) {
                AfterProposalsStartPeriod = newPeriod;
            }

            // Clear past results
            for (int period = newPeriod; period <= CurrentPeriod; period++) {
                _results[period] = null;
            }

            // Clear the stored dates and land-uses
            for (int period = newPeriod + 1; period <= CurrentPeriod; period++) {
                _year[period] = 0.0;
                _landUseArray[period] = null;
            }

            _results[newPeriod] = new Result(this, newPeriod);
            _before = null;
            _after = null;
            // From here on PredictionUnits chooses merged or original units based on the new
            // period.
            CurrentPeriod = newPeriod; //This nulls _mergedPredictionUnits if newPeriod is too small

            if (backTreatments) {
                _treatments.Back(newPeriod);
            }

            RemoveReservationsForIntensiveFertilization(newPeriod);

            foreach (var pred in PredictionUnits) {
                // A reset restarts each prediction unit entirely instead of rewinding it to the
                // period; trees are rewound in both cases.
                if (reset) {
                    pred.Reset();
                } else {
                    pred.Back(newPeriod, backTreatments);
                }
                pred.Trees.Back(newPeriod);
            }

            // Remove growth-adjusters stored for periods ahead of the new period
            foreach (int period in _growthAdjusters.Keys.ToList()) {
                if (period >= CurrentPeriod) {
                    _growthAdjusters.Remove(period);
                }
            }
            // UpdateBefore replaces the target period's result with an empty one, and updateBefore
            // then fills it with fresh before data and an after alias.
            UpdateBefore();
            updateBefore();

            // Stored adjusters, including the initial ones under key -1, are reapplied only when
            // treatments were rewound.
            if (backTreatments) {
                AdjustGrowth(true);
                AdjustGrowth(false);
            }
        }

        public void Reset() {
            // Returns to period 0 with treatments removed and every prediction unit reset rather
            // than rewound.
            back(0, true, true);
        }

        public void LoadPredictionUnitsIfRequired() {
            // Does nothing without a forest manager or when prediction units are already loaded.
            if (_forestManager != null && _predictionUnits == null) {
                _forestManager.FillTreatmentUnit(this, true);
            }
        }

        /// <summary>
        /// Requires a forest manager when the prediction units are not loaded yet; the only
        /// difference from FillSingleTreatmentUnit is the flag passed to the manager.
        /// </summary>
        public void FillTreatmentUnit() {
            if (_predictionUnits == null) {
                _forestManager.FillTreatmentUnit(this, false);
            }
        }

        public void FillSingleTreatmentUnit() {
            if (_predictionUnits == null) {
                _forestManager.FillTreatmentUnit(this, true);
            }
        }

        internal void FillStandRegisterColumnAliases() {
            //No Std Reg for non-stand objects                
            if (this.StandObjectData == null) {
                return;
            }

            this.StandRegisterColumnAlias = StandRegisterColumnAlias.CreateFromDbInfo(_forestManager.Database, TreatmentUnitGuid);
        }

        /// <summary>
        /// A PredictionUnitCollection argument is stored as that same object, so later changes to
        /// it show up here; any other list is wrapped in a new collection. No weights or site data
        /// are computed.
        /// </summary>
        public void SetPredictionUnitsWithoutInitialization(IList<PredictionUnit> predictionUnits) {
            var collection = predictionUnits as PredictionUnitCollection;
            if (collection != null) {
                _predictionUnits = collection;
            } else {
                _predictionUnits = new PredictionUnitCollection(predictionUnits);
            }
        }

        public void InitializePredictionUnits(IList<PredictionUnit> predictionUnits) {
            SetPredictionUnitsWithoutInitialization(predictionUnits);
            InitializePredictionUnits(reinitializeTrees: true);
        }

        /// <summary>
        /// Initialize all related prediction unites and the related trees.
        /// </summary>
        public void InitializePredictionUnits(bool reinitializeTrees = true) {
            double plotArea = 0;
            double productivePlotArea = 0;
            double impedimentArea = 0;
            foreach (PredictionUnit pred in PredictionUnits) {
                plotArea += pred.PlotArea;
                // Productivity is decided by the unit's land use in the current period, so every
                // prediction unit takes the same branch.
                if (IsProductive()) {
                    productivePlotArea += pred.ProductivePlotArea;
                }
                impedimentArea += (pred.PlotArea * pred.SiteData.ImpedimentFraction.GetValueOrDefault(0));
            }
            _impediment = ((plotArea > 0) ? (impedimentArea / plotArea) : 0);

            // Productive units weight prediction units by productive plot area, falling back to
            // total plot area when that sums to zero. Non-productive units weight by plot area and
            // also set each prediction unit's impediment to zero and update its tree expansion
            // factor.
            foreach (PredictionUnit pred in PredictionUnits) {
                if (IsProductive()) {
                    if (productivePlotArea > 0) {
                        pred.AssignWeight(pred.ProductivePlotArea / productivePlotArea);
                    } else {
                        pred.AssignWeight(pred.PlotArea / plotArea);
                    }
                } else {
                    pred.AssignWeight(pred.PlotArea / plotArea);
                    pred.SiteData.UpdateImpedimentFraction(0);
                    pred.UpdateTreeExpansionFactor();
                }
            }

            if (reinitializeTrees) {
                // Resets period-0 ages and residual values so each tree's residual state equals
                // its initial state, with nothing cut, left as deadwood or litter, or left as high
                // stumps.
                foreach (var pred in PredictionUnits) {
                    foreach (var tree in pred.Trees) {
                        if (tree != null) {
                            tree.AgeBH = 0; //Just to make it equal in DB and for old projects calculated tree ages in inventory
                            tree.CalculationAgeBH = 0;
                            tree.SetStemsResidual(0, tree.StemsArray[0], Tree.CutStemsDestination.None); //Correct since first treatment 
                            tree.StemsCutAndLeftInForestAsDeadwoodArray[0] = 0;
                            tree.StemsCutAndLeftInForestAsLitterArray[0] = 0;
                            tree.TreeTypeResidualArray[0] = tree.TreeTypeArray[0];
                            tree.StemsHighStumpArray[0] = 0;
                            tree.TreeCategoryResidualArray[0] = tree.TreeCategoryArray[0];
                            tree.TreeTypeResidualArray[0] = tree.TreeTypeArray[0];
                            tree.CropTreeProbablityResidualArray[0] = tree.CropTreeProbablityArray[0];
                        }
                    }
                }
            }

            // Site data is built last so it sees the final weights and impediment values.
            _siteData = new SiteData(this);
        }

        public LandUseCode CurrentLandUseCode {
            get {
                return GetLandUseCode(CurrentPeriod);
            }
        }
        
        public LandUseCode GetLandUseCode(int period) {
            LandUseCode? retvalue=null;
            // Periods past the array or with no stored land use fall back to the external data
            // only for period 0; otherwise the default LandUseCode value is returned.
            if (period < LandUseArray.Length) {
                retvalue = LandUseArray[period]?.LandUse;
            }
            if (retvalue == null && period == 0 && this.TreatmentUnitExternalData != null) {
                retvalue = TreatmentUnitExternalData.LandUse;
            }
            return retvalue.GetValueOrDefault();
        }
  
        public bool IsProductive() {
            return CurrentLandUseCode == LandUseCode.ForestProductive;
        }

        public bool IsEligibleForTreatments() {
            // Requires productive land use in the current period, an impediment below 1 and a type
            // other than nature conservation.
            return IsProductive() && Impediment < 1.0 && TreatmentUnitType != TreatmentUnitType.NatureConservation;
        }

        public void ReassignWeights() {
            // The denominator includes only prediction units with trees or saplings at period 0,
            // but every prediction unit is then weighted against it. When that sum is below
            // double.Epsilon the existing weights are left unchanged.
            double plotArea = 0;
            foreach (var pred in PredictionUnits) {
                if (pred.BeforeArray[0].PlotType.HasFlag(PlotTypes.Trees) || pred.BeforeArray[0].PlotType.HasFlag(PlotTypes.Saplings)) {
                    plotArea += pred.ProductivePlotArea;
                }
            }
            if (plotArea < double.Epsilon) {
                return;
            }
            foreach (var pred in PredictionUnits) {
                pred.AssignWeight(pred.ProductivePlotArea / plotArea);
            }
        }

        /// <summary>
        /// One classification axis: Property extracts an integer, and a unit's class is (value
        /// minus ClassMin) divided by ClassWidth with integer division. ClassMin starts at 0 and is
        /// set per collection in categorizePredictionUnits.
        /// </summary>
        private class PredictionUnitCategory
        {
            public Func<PredictionUnit, int> Property;
            public int ClassWidth;
            public int ClassMin;

            public PredictionUnitCategory(Func<PredictionUnit, int> prop, int width) {
                Property = prop;
                ClassWidth = width;
                ClassMin = 0;
            }
        }

        public override string ToString() {
            return Description;
        }

        /// <summary>
        /// Create a deep copy without the prediction units. The new copy can have its own PUs created with InitializePredictionUnits.
        /// </summary>
        public TreatmentUnit CloneNoPredictionUnits() {
            // MemberwiseClone copies every field, including the forest manager and the Guids, so
            // each mutable collection below must be replaced to keep the copy independent.
            TreatmentUnit p = (TreatmentUnit)MemberwiseClone();
            p._year = (double[])_year.Clone();            
            // The array is new but its elements are the same control category objects, while land
            // use entries are cloned individually.
            p._controlCategoryArray = new ControlCategory[_controlCategoryArray.Length];
            for (int i = 0; i < _controlCategoryArray.Length; i++) {
                p._controlCategoryArray[i] = _controlCategoryArray[i];
            }
            p._landUseArray = new LandUsePeriod[_landUseArray.Length];
            for (int i = 0; i < _landUseArray.Length; i++) {
                p._landUseArray[i] = _landUseArray[i]?.Clone();
            }
            p._growthAdjusters = new Dictionary<int, List<IGrowthAdjuster>>();
            foreach (int period in _growthAdjusters.Keys) {
                List<IGrowthAdjuster> growthAdjusters = new List<IGrowthAdjuster>();
                foreach (var adjuster in _growthAdjusters[period]) {
                    growthAdjusters.Add((IGrowthAdjuster)adjuster.Clone());
                }
                p._growthAdjusters.Add(period, growthAdjusters);
            }
            p._trialSerieRevisions = new SortedDictionary<DateTime, TrialSerieRevision>();
            foreach (var revision in _trialSerieRevisions.Values) {
                // The revision objects themselves are shared with the source; only the dictionary
                // is new.
                p._trialSerieRevisions.Add(revision.RevisionDate, revision);
            }
            p._results = (Result[])_results.Clone();
            for (int i = 0; i < _results.Length; i++) {
                if (_results[i] != null) {
                    // Each result is rebuilt for the clone so it refers to the new unit.
                    p._results[i] = new Result(_results[i], p);
                }
            }
            if (_after != null) {
                p._after = _after.Clone();
            }
            if (_before != null) {
                // When before and after were the same object, the clone keeps that sharing instead
                // of cloning twice.
                p._before = (_before == _after) ? p._after : _before.Clone();
            }
            // The cloned treatment collection is pointed at the clone so that treatments refer to
            // the new unit.
            p._treatments = _treatments.Clone(p);
            p._treatments.TreatmentUnit = p;
            // An empty collection rather than null, so the copy counts as loaded and never fetches
            // units from the forest manager.
            p._predictionUnits = new PredictionUnitCollection();
            p._mergedPredictionUnits = null;
            p._predUnitCategories = null;
            p._reservedForIntensiveFertilization = new List<int>(_reservedForIntensiveFertilization);
            p._correctionFactors = _correctionFactors.Clone();
            p._overstoreyCorrectionFactors = _overstoreyCorrectionFactors.Clone();
            p._retentionCorrectionFactors = _retentionCorrectionFactors.Clone();

            if (TreatmentProposals != null) {
                p.TreatmentProposals = new Dictionary<TreatmentProposalSource,TreatmentProposalCollection>();
                foreach (var kvp in TreatmentProposals) {
                    p.TreatmentProposals.Add(kvp.Key, kvp.Value.Clone() );
                }
            }
            

            return p;
        }

        /// <summary>
        /// Only TreatmentUnitGuid changes; OriginalTreatmentUnitGuid still holds the source's
        /// value.
        /// </summary>
        public TreatmentUnit CloneWithNewGuid(Guid? guid = null) {
            TreatmentUnit p=Clone();
            p.TreatmentUnitGuid = guid ?? Guid.NewGuid();
            return p;
        }
        public TreatmentUnit CloneNoPredictionUnitsWithNewGuid(Guid? guid = null) {
            TreatmentUnit p = CloneNoPredictionUnits();
            p.TreatmentUnitGuid = guid ?? Guid.NewGuid();
            return p;
        }

        public TreatmentUnit Clone() {
            TreatmentUnit p = CloneNoPredictionUnits();
            // A source whose prediction units were never loaded yields a clone with null units,
            // which can then be loaded on demand.
            p._predictionUnits = _predictionUnits?.Clone(p);
            if (_mergedPredictionUnits != null) {
                p._mergedPredictionUnits = _mergedPredictionUnits.Clone(p);
            }
            return p;
        }

        /// <summary>
        /// Makes before the same object as after, as updateBefore does for untreated periods.
        /// </summary>
        public void SetBeforeToAfter() {
            _before = _after;
        }

        public bool HasTreatmentProposals(TreatmentProposalSource source) {
            return TreatmentProposals != null && TreatmentProposals.ContainsKey(source) && TreatmentProposals[source].Any();
        }

        public bool HasPredictionUnitTreatmentProposals() {
            return PredictionUnits.Any(p => p.RegenerationProposal.HasValue || p.CleaningProposal != null);
        }

        /// <summary>
        /// A smaller value throws and an equal value does nothing. Resizing keeps existing entries
        /// and leaves new slots null or 0.0. The original prediction units are read directly and
        /// must be loaded, and merged units are resized too.
        /// </summary>
        public void IncreaseMaxPeriod(int maxPeriod) {
            if (maxPeriod < MaxPeriod) {
                throw new HeurekaConfigurationErrorException("Changing maxperiod to a value less then current maxperiod is not allowed.");
            }
            if (maxPeriod > MaxPeriod) {
                MaxPeriod = maxPeriod;
                Array.Resize(ref _results, maxPeriod);
                Array.Resize(ref _year, maxPeriod);
                Array.Resize(ref _controlCategoryArray, maxPeriod);
                Array.Resize(ref _landUseArray, maxPeriod);
                _treatments.IncreaseMaxPeriod(maxPeriod);
                foreach (var pred in _predictionUnits) {
                    pred.IncreaseMaxPeriod(maxPeriod);
                }
                if (_mergedPredictionUnits != null) {
                    foreach (var pred in _mergedPredictionUnits) {
                        pred.IncreaseMaxPeriod(maxPeriod);
                    }
                }
            }
        }

        public void MergePredictionUnits() {
            // The old merged set is cleared first, so PredictionUnits returns the originals during
            // categorization.
            _mergedPredictionUnits = null;
            // Categorize initial data
            Dictionary<Guid, IList<PredictionUnit>> predUnitCategories = categorizePredictionUnits(PredictionUnits);
            // Merge prediction units
            PredictionUnitCollection mergedPredictionUnits = new PredictionUnitCollection();
            foreach (KeyValuePair<Guid, IList<PredictionUnit>> categoryPair in predUnitCategories) {
                Guid newPuGuid = categoryPair.Key;
                IList<PredictionUnit> predList = categoryPair.Value;
                if (predList.Count == 0) {
                    continue;
                } else {
                    // A category with one member reuses the original prediction unit object;
                    // larger categories are combined into a new unit that takes the category Guid.
                    mergedPredictionUnits.Add(predList.Count == 1 ? predList[0] : mergePredictionUnits(predList, newPuGuid));
                }
            }
            _mergedPredictionUnits = mergedPredictionUnits;
            // Merged units apply from the current period onward until the period is moved below it
            // or they are cleared.
            _mergedPredictionUnitFirstPeriod = CurrentPeriod;
        }

        private Dictionary<Guid, IList<PredictionUnit>> categorizePredictionUnits(PredictionUnitCollection predictionUnits) {
            // Once categories are cached the argument is ignored, so later calls group the
            // collection seen by the first call.
            if (_predUnitCategories != null) {
                return _predUnitCategories;
            }
            Dictionary<string, IList<PredictionUnit>> categories = new Dictionary<string, IList<PredictionUnit>>();
            // Three axes: site index in classes two units wide, site index species in single
            // classes, and the vegetation class.
            List<PredictionUnitCategory> categArray = new List<PredictionUnitCategory>{
                new PredictionUnitCategory(p => (int)p.SiteData.SiteIndex, 2),
                new PredictionUnitCategory(p => (int)p.SiteData.SiteIndexSpecies, 1),
                new PredictionUnitCategory(getVegetationClass, 1)
            };
            foreach (var category in categArray) {
                // Each axis's minimum is taken over the collection; Enumerable.Min throws
                // InvalidOperationException on an empty collection, so at least one prediction
                // unit is required.
                category.ClassMin = predictionUnits.Min(category.Property);
            }
            foreach (var predUnit in predictionUnits) {
                // Builds a key such as "0|1|2" from the class indices. With site indexes 20, 22
                // and 25, the minimum is 20 and the site index classes are 0, 1 and 2, since 5
                // divided by 2 is 2.
                String categoryCoords = string.Empty;
                bool first = true;
                foreach (var category in categArray) {
                    if (!first) {
                        categoryCoords += "|";
                    }
                    categoryCoords += Convert.ToString((category.Property(predUnit) - category.ClassMin) / category.ClassWidth);
                    first = false;
                }
                if (!categories.ContainsKey(categoryCoords)) {
                    categories[categoryCoords] = new List<PredictionUnit>();
                }
                categories[categoryCoords].Add(predUnit);
            }
            // Each distinct key becomes a category with a new Guid.
            _predUnitCategories = new Dictionary<Guid, IList<PredictionUnit>>();
            foreach (var category in categories.Values) {
                _predUnitCategories.Add(Guid.NewGuid(), category);
            }
            return _predUnitCategories;
        }

        private int getVegetationClass(PredictionUnit p) {
            // Vegetation codes up to 6 map to class 0, 7 to 12 to class 1, 13 and 14 to class 2,
            // and anything higher to class 3.
            int vegetationCode = (int)p.SiteData.VegetationTypeCode;
            if (vegetationCode <= 6) {
                return 0;
            }
            if (vegetationCode <= 12) {
                return 1;
            }
            if (vegetationCode <= 14) {
                return 2;
            }
            return 3;
        }
        private PredictionUnit mergePredictionUnits(IList<PredictionUnit> pUnits, Guid newGuid) {
            if (!pUnits.Any()) {
                return null;
            }
            // Site data is built from all member units. Plot area and weight are the sums of the
            // members' values.
            SiteData siteData = new SiteData(pUnits[0].TreatmentUnit, pUnits);
            PredictionUnit pred = new PredictionUnit(MaxPeriod, this, siteData);
            pred.PredictionUnitGuid = newGuid;
            pred.PlotArea = pUnits.Sum(p => p.PlotArea);
            pred.AssignWeight(pUnits.Sum(p => p.Weight));
            foreach (PredictionUnit p in pUnits) {
                foreach (var tree in p.Trees) {
                    // omitting clone will result in that the same tree objects being used in the merged PUs (until back)
                    //  since it simply updates the PU (tree.PredictionUnit), the Trees in the PU. Not regarding
                    //  if the tree is already added to the PU.Trees. Hence let's clone it.
                    Tree newTree = tree.Clone(pred);
                    pred.Trees.Add(newTree);
                }
                // Dead tree objects are added as they are, so they are shared with the source
                // units, unlike the live trees, which are cloned.
                pred.DeadTrees.AddRange(p.DeadTrees);
            }
            for (int i = 0; i < Treatments.Count; i++) {
                foreach (var treat in Treatments[i - 5]) {
                    // HACK: Previously, the tree cleaning proposals in the PU.PreviousTrees were not cloned.
                    //  Maybe the PredictionUnit.Back was not ok either before reformulation.
                    pred.PreviousTreatments.Add(i - 5, treat.Clone());
                }
            }
            // Before and after period states are rebuilt up to the current period, using plot
            // types aggregated over the whole unit's prediction units and an unknown age type.
            for (int i = 0; i <= CurrentPeriod; i++) {
                pred.BeforeArray[i] = new PredictionUnit.Period(siteData, GetPlotTypes(i), AgeType.Unknown);
                pred.AfterArray[i] = new PredictionUnit.Period(siteData, GetPlotTypesAfter(i), AgeType.Unknown);
            }
            return pred;
        }
        /// <summary>
        /// Resets the merge start to 0 so that a later merge starts cleanly.
        /// </summary>
        public void ClearMergedPredictionUnits() {
            _mergedPredictionUnits = null;
            _mergedPredictionUnitFirstPeriod = 0;
        }

        internal ForestManager ForestManager {
            get {
                return _forestManager;
            }
        }

        /// <summary>
        /// For example, top 10 produces "SELECT TOP(10) " followed by the column list and joins.
        /// </summary>
        internal static string SqlSelectTreatmentUnitWithTop(int top) {
            return String.Format("SELECT TOP({0}) ", top) + SqlSelectTreatmentUnitSubstring;
        }

        /// <summary>
        /// This only contains columns directly tied to the treatment unit without its related tables.
        /// StandObject, which is complementary to the treatment unit, information is loaded in
        /// another method
        /// </summary>
        public enum DBCol
        {
            /// <summary>
            /// The ordinals are the column positions used by the record constructor, so they must
            /// follow the column order of SqlSelectTreatmentUnitSubstring: TreatmentUnitGuid is
            /// column 0 and GIS_Polygon_Shape is column 12, the joined polygon shape.
            /// </summary>
            TreatmentUnitGuid,
            Area,
            Description,
            AreaGuid,
            OwnerType,
            Date,
            AreaFactor,
            IsSamplePlot,
            IsCircular,
            StandObjectGuid,
            SetAsideWithinTreatmentUnit,
            SetAsideType,
            GIS_Polygon_Shape
        }

        // SQL text for extracting stand register column aliases.
        internal static readonly string SqlSelectStandRegisterColumnAlias = " SELECT StandRegisterColumnAlias.*" +
                                                                     " FROM StandRegisterColumnAlias " +
                                                                     " INNER JOIN StandObject ON StandRegisterColumnAlias.StandRegisterId = StandObject.StandRegisterId " +
                                                                     " INNER JOIN TreatmentUnit ON TreatmentUnit.StandObjectGuid = StandObject.StandObjectGuid ";

        // SQL text for extracting stand objects
        internal static readonly string SqlSelectStandObject = " SELECT DISTINCT StandObject.*" +
                                                     " FROM StandObject " +
                                                     " INNER JOIN TreatmentUnit ON TreatmentUnit.StandObjectGuid = StandObject.StandObjectGuid " +
                                                     " INNER JOIN Area ON Area.AreaGUID = TreatmentUnit.AreaGUID ";

        /// <summary>
        /// Like the other selects here, it ends with the join to Area and no WHERE clause, so any
        /// filter has to be appended.
        /// </summary>
        internal static readonly string SqlSelectTreatmentProposals = " SELECT TreatmentProposal.*" +
                                                 " FROM TreatmentProposal" +
                                                 " INNER JOIN TreatmentUnit ON TreatmentUnit.TreatmentUnitGuid = TreatmentProposal.TreatmentUnitGuid" +
                                                 " INNER JOIN Area ON Area.AreaGUID = TreatmentUnit.AreaGUID";

        /// <summary>
        /// Reads one correction factor per row with type, species group and species code for each
        /// treatment unit.
        /// </summary>
        internal static readonly string SqlSelectCorrectionFactor = " SELECT CorrectionFactor.TreatmentUnitGUID, CorrectionType, SpeciesGroup, SpeciesCode, CorrectionFactor" +
                                                " FROM CorrectionFactor" +
                                                " INNER JOIN TreatmentUnit ON TreatmentUnit.TreatmentUnitGUID = CorrectionFactor.TreatmentunitGUID" +
                                                " INNER JOIN Area ON Area.AreaGUID = TreatmentUnit.AreaGUID ";

        [Obsolete]
        internal static readonly string SqlInvSelectCorrectionFactorOld = " SELECT InvCorrectionFactor.StandObjectGUID,InvCorrectionFactor.CorrectionType,InvCorrectionFactor.SpeciesGroup,InvCorrectionFactor.CorrectionFactor" +
                                                   " FROM InvCorrectionFactor" +
                                                   " INNER JOIN InvTreatmentUnit ON InvTreatmentUnit.StandObjectGUID = InvCorrectionFactor.StandObjectGUID ";

        // Included in SQL text for extracting treatment units that are related to regular forest PRS
        //NOTE! If you add or change something here you must update several other places as well
        internal static readonly string SqlSelectTreatmentUnitSubstring = @"TreatmentUnit.TreatmentUnitGUID, TreatmentUnit.Area, TreatmentUnit.Description, TreatmentUnit.AreaGuid, TreatmentUnit.OwnerType, 
 TreatmentUnit.Date, TreatmentUnit.AreaFactor, TreatmentUnit.IsSamplePlot, TreatmentUnit.IsCircular, 
 TreatmentUnit.StandObjectGuid, TreatmentUnit.SetAsideWithinTreatmentUnit, TreatmentUnit.SetAsideType, 
 GIS_Polygon_New.Shape 
 FROM TreatmentUnit
 LEFT JOIN GIS_Polygon_New ON TreatmentUnit.TreatmentUnitGuid = GIS_Polygon_New.TreatmentUnitGuid";

        // SQL text for extracting treatment units that are related to regular forest PRS
        //NOTE! If you add or change something here you must update several other places as well
        internal static readonly string SqlSelectTreatmentUnit = " SELECT " + SqlSelectTreatmentUnitSubstring;

        // SQL text for extracting treatment units that are NOT related to regular forest PRS (they are linked to inventory tables)
        //NOTE! If you add or change something here you must update several other places as well
        [Obsolete]
        public static readonly string SqlSelectInvTreatmentUnit = @" SELECT InvTreatmentUnit.StandObjectGUID as TreatmentUnitGUID, InvTreatmentUnit.Area, InvTreatmentUnit.Description, Newid() as AreaGuid, NULL as OwnerType, 
InvTreatmentUnit.Date, InvTreatmentUnit.AreaFactor, Cast(0 as bit) as IsSamplePlot, Cast(0 as bit) as IsCircular, 
 StandObject.StandId, StandObject.MeanDiameterTotal, StandObject.MeanHeightTotal, StandObject.MeanAge, 
 StandObject.SiteIndexSpecies, StandObject.SiteIndex, StandObject.Latitude, StandObject.Altitude, 
 StandObject.CoordEast, StandObject.CoordNorth, StandObject.CloseToCoast, StandObject.Date, StandObject.OwnerType,
 StandObject.AreaFactor, StandObject.TotalArea, StandObject.ProductiveArea, StandObject.ImpedimentArea, StandObject.NatureConservationArea, 
 StandObject.BasalArea, StandObject.Volume, 
 StandObject.VolumeStandardTree, StandObject.CurrentAnnualIncrement, StandObject.Stems, StandObject.ManagementClass, StandObject.MaturityClass, 
 StandObject.EvenAgedCode, StandObject.Slope, StandObject.Surface, StandObject.TerrainTransportDistance, 
 StandObject.LastFinalFellingYear, StandObject.LastThinningYear, StandObject.LastFertilizationYear, StandObject.LastRegenerationYear, 
 StandObject.TreatmentProposal, StandObject.TreatmentDescription, 
 StandObject.TreatmentPriority, StandObject.Proportion_Pine, StandObject.Proportion_Spruce, StandObject.Proportion_Birch, 
 StandObject.Proportion_Aspen, StandObject.Proportion_Oak, StandObject.Proportion_Beech, StandObject.Proportion_SouthernBroadleaf, 
 StandObject.Proportion_Contorta,StandObject.Proportion_OtherBroadleaf, StandObject.Note, 
 StandObject.AreaLevel2, StandObject.AreaLevel3, StandObject.Register, 
 StandObject.P1, StandObject.P2, StandObject.P3, StandObject.UserDefined1, StandObject.UserDefined2, StandObject.UserDefined3, 
 StandObject.UserDefined4, StandObject.UserDefined5, StandObject.UserDefined6, StandObject.UserDefined7, StandObject.UserDefined8, 
 StandObject.UserDefined9, StandObject.UserDefined10, 
 StandObject.CountyCode, StandObject.ClimateCode, StandObject.SoilBearingCapacity, 
 StandObject.QuadraticMeanDiameterTotal, StandObject.QuadraticMeanDiameter_Pine, StandObject.QuadraticMeanDiameter_Spruce, 
 StandObject.QuadraticMeanDiameter_Birch, StandObject.QuadraticMeanDiameter_Aspen, StandObject.QuadraticMeanDiameter_Oak, 
 StandObject.QuadraticMeanDiameter_Beech, StandObject.QuadraticMeanDiameter_SouthernBroadleaf, StandObject.QuadraticMeanDiameter_Contorta, 
 StandObject.QuadraticMeanDiameter_OtherBroadleaf, StandObject.RegenerationMethod, StandObject.RegenerationSpecies, StandObject.SoilMoistCode, 
 StandObject.VegetationTypeCode, StandObject.MeanDiameter_Pine, StandObject.MeanDiameter_Spruce, StandObject.MeanDiameter_Birch, 
 StandObject.MeanDiameter_Aspen, StandObject.MeanDiameter_Oak, StandObject.MeanDiameter_Beech, StandObject.MeanDiameter_SouthernBroadleaf, 
 StandObject.MeanDiameter_Contorta, StandObject.MeanDiameter_OtherBroadleaf, StandObject.MeanHeight_Pine, StandObject.MeanHeight_Spruce, 
 StandObject.MeanHeight_Birch, StandObject.MeanHeight_Aspen, StandObject.MeanHeight_Oak, StandObject.MeanHeight_Beech, 
 StandObject.MeanHeight_SouthernBroadleaf, StandObject.MeanHeight_Contorta, StandObject.MeanHeight_OtherBroadleaf, 
 NULL AS MeanHeightOverstorey_Pine, NULL AS MeanHeightOverstorey_Spruce, 
 NULL AS MeanHeightOverstorey_Birch, NULL AS MeanHeightOverstorey_Aspen, 
 NULL AS MeanHeightOverstorey_Oak, NULL AS MeanHeightOverstorey_Beech, 
 NULL AS MeanHeightOverstorey_SouthernBroadleaf, NULL AS MeanHeightOverstorey_Contorta, 
 NULL AS MeanHeightOverstorey_OtherBroadleaf, 
 TreatmentUnitExternalInfo.TreatmentCategory, NULL 
 FROM InvTreatmentUnit 
 LEFT JOIN StandObject ON 
 InvTreatmentUnit.StandObjectGuid = StandObject.StandObjectGuid 
 LEFT JOIN TreatmentUnitExternalInfo ON 
 InvTreatmentUnit.StandObjectGUID = TreatmentUnitExternalInfo.TreatmentUnitGuid ";

        //CTE which returns TU tree from root 
        public static readonly string SqlTreatmentUnitsInHierarchyFunction = @"WITH FindArea (AreaGuid, Description, Level, RootGuid, RootDesc)
                AS
                (
                -- Anchor member definition
                    SELECT AreaGuid, Description, 0 AS Level, AreaGuid, Description
                    FROM Area AS e
                    WHERE ParentAreaGUID is null
                    UNION ALL
                -- Recursive member definition
                    SELECT e.AreaGuid, e.Description, Level + 1, RootGuid, RootDesc
                    FROM Area AS e
                    INNER JOIN FindArea AS d
                        ON e.ParentAreaGuid = d.AreaGuid
                ) ";
        //modify {0} and {1} in query to configure root of getTU get and data columns
        public static readonly string SqlTreatmentUnitsInHierarchyQuery = @"SELECT {1} FROM TreatmentUnit 
                            JOIN (SELECT * FROM FindArea) as Area ON TreatmentUnit.AreaGUID = Area.AreaGuid
                            WHERE TreatmentUnit.AreaGUID IN (SELECT AreaGuid FROM FindArea Where RootGuid = {0})";

        /// <summary>
        /// Starts from empty correction factor dictionaries.
        /// </summary>
        internal TreatmentUnit(int maxPeriods, IDataRecord recTreatmentUnit, StandObjectData standObject, ForestManager forestManager)
            : this(maxPeriods, recTreatmentUnit, new CorrectionFactorDictionary(), new CorrectionFactorDictionary(), new CorrectionFactorDictionary(), standObject, forestManager) {
        }


        /// <summary>
        /// Instantiates a new treatment unit. This is called by the ForestManager's call
        /// to the StoredProcedure_Forest class, which extracts tables with FMI data from the database.
        /// </summary>
        public TreatmentUnit(int maxPeriods, IDataRecord recTreatmentUnit, CorrectionFactorDictionary correctionFactors, CorrectionFactorDictionary overstoreyCorrectionFactors, CorrectionFactorDictionary retentionCorrectionFactors, StandObjectData standObject, ForestManager forestManager) : this(maxPeriods) {
            // These checks run after the chained private constructor has already allocated the
            // per-period arrays.
            if (forestManager == null) {
                throw new ArgumentNullException();
            }
            _forestManager = forestManager;
            // Each argument is wrapped in a new CorrectionFactorDictionary rather than stored as
            // given.
            _correctionFactors = new CorrectionFactorDictionary(correctionFactors);
            _overstoreyCorrectionFactors = new CorrectionFactorDictionary(overstoreyCorrectionFactors);
            _retentionCorrectionFactors = new CorrectionFactorDictionary(retentionCorrectionFactors);
            if (recTreatmentUnit == null) {
                throw new ArgumentNullException();
            }
            if (maxPeriods < 1) {
                throw new ArgumentOutOfRangeException("maxPeriods");
            }

            // Part 1
            TreatmentUnitGuid = recTreatmentUnit.GetGuid((int)DBCol.TreatmentUnitGuid);
            OriginalTreatmentUnitGuid = TreatmentUnitGuid;
            Area = recTreatmentUnit.GetFloat((int)DBCol.Area);
            OriginalArea = Area;
            AreaGuid = recTreatmentUnit.GetGuid((int)DBCol.AreaGuid);
            // A null AreaFactor column falls back to the area, and the initial area values take
            // these loaded values.
            AreaFactor = recTreatmentUnit.IsDBNull((int)DBCol.AreaFactor)
                ? Area
                : recTreatmentUnit.GetFloat((int)DBCol.AreaFactor);
            InitialArea = Area;
            InitialAreaFactor = AreaFactor;
            Description = recTreatmentUnit.GetString((int)DBCol.Description);
            Date = recTreatmentUnit.GetDateTime((int)DBCol.Date);
            IsSamplePlot = recTreatmentUnit.GetBoolean((int)DBCol.IsSamplePlot);
            IsCircular = recTreatmentUnit.GetBoolean((int)DBCol.IsCircular);
            // The SetAsideWithinTreatmentUnit column becomes the parent unit link; null means the
            // unit was not split from another.
            ParentTreatmentUnitGuid = recTreatmentUnit.IsDBNull((int)DBCol.SetAsideWithinTreatmentUnit)
                                          ? (Guid?)null
                                          : recTreatmentUnit.GetGuid((int)DBCol.SetAsideWithinTreatmentUnit);
            // A null set-aside type is read as the enum's zero value, and a null owner type as
            // Unknown.
            SetAsideType = (SetAsideType)((recTreatmentUnit.IsDBNull((int)DBCol.SetAsideType) ? 0 : recTreatmentUnit.GetInt32((int)DBCol.SetAsideType)));
            if (recTreatmentUnit.IsDBNull((int)DBCol.OwnerType)) {
                OwnerType = OwnerType.Unknown;
            } else {
                int intValue = recTreatmentUnit.GetInt32((int)DBCol.OwnerType);
                OwnerType = (OwnerType)intValue;
            }

            // Part 2
            this.StandObjectData = standObject;

            // Without a shape column value PolygonCenter stays null.
            if (!recTreatmentUnit.IsDBNull((int)DBCol.GIS_Polygon_Shape)) {
                try {
                    // Calling GetBytes with a null buffer returns the field length, which sizes
                    // the buffer for the second call that copies the bytes.
                    long length = recTreatmentUnit.GetBytes((int)DBCol.GIS_Polygon_Shape, 0, null, 0, 0);
                    byte[] blob = new byte[length];
                    recTreatmentUnit.GetBytes((int)DBCol.GIS_Polygon_Shape, 0, blob, 0, (int)length);

                    //GIS_Polygon_New.Shape to bytes array.
                    //Convert to wkb. wkb does not contain srid, so features are imported and exported with correctly but have an undefined srid.
                    var shape = new SqlGeometry();
                    // The stored bytes are read as a native SqlGeometry, then converted to
                    // well-known binary so DotSpatial can build feature sets from them.
                    var shapeReader = new BinaryReader(new MemoryStream(blob));
                    shape.Read(shapeReader);

                    var featureSetPack = DotSpatial.Data.WKBFeatureReader.GetFeatureSets(shape.STAsBinary().Buffer);
                    //By default, a feature set always has an empty row.
                    //It has to be added for the features in it to be asigned their attribute rows, if any.
                    featureSetPack.Polygons.DataTable.Rows.Add();

                    //Calculate the center of the polygon (there should be only one).
                    var center = featureSetPack.Polygons.Features[0].Geometry.Centroid;

                    //Save the x and y coordinate of the center.
                    if (center.Coordinates != null && center.Coordinates.Length >= 1) {
                        // ArgumentException from the parsing leaves PolygonCenter null; other
                        // exceptions propagate to the caller.
                        PolygonCenter = new PointD(center.Coordinates[0].X, center.Coordinates[0].Y);
                    }
                }
                catch (ArgumentException) {
                    //Ignore items that did have GIS data even if there should not have been any.
                }
            }

            

        }

        /// <summary>
        /// This constructor is used by the inventory GUI
        /// </summary>
        internal TreatmentUnit(int maxPeriods, IDataRecord recTreatmentUnit, StandObjectData standObject, ForestManager forestManager, CorrectionFactorDictionary correctionFactors, CorrectionFactorDictionary overstoreyCorrectionFactors, CorrectionFactorDictionary retentionCorrectionFactors)
            : this(maxPeriods, recTreatmentUnit, standObject, forestManager) {
            // Replaces the empty dictionaries set by the chained constructor with new ones built
            // from the given arguments.
            _correctionFactors = new CorrectionFactorDictionary(correctionFactors);
            _overstoreyCorrectionFactors = new CorrectionFactorDictionary(overstoreyCorrectionFactors);
            _retentionCorrectionFactors = new CorrectionFactorDictionary(retentionCorrectionFactors);            
        }

        /// <summary>
        /// Allocates every per-period array with maxPeriods slots and defaults the planning horizon
        /// to the same length. The public constructors chain here first.
        /// </summary>
        private TreatmentUnit(int maxPeriods) {
            TreatmentUnitType = TreatmentUnitType.Production;
            ParentTreatmentUnitGuid = null;
            StartPeriod = 0;
            MaxPeriod = maxPeriods;
            PlanningHorizon = maxPeriods;
            PolygonCenter = null;
            _treatments = new TreatmentCollection(this, maxPeriods);

            _results = new Result[maxPeriods];
            _year = new double[maxPeriods];
            _controlCategoryArray = new ControlCategory[maxPeriods];            
            _landUseArray = new LandUsePeriod[maxPeriods];
            _growthAdjusters = new Dictionary<int, List<IGrowthAdjuster>>();
            _correctionFactors = new CorrectionFactorDictionary();
            _overstoreyCorrectionFactors = new CorrectionFactorDictionary();
            _retentionCorrectionFactors = new CorrectionFactorDictionary();
        }

        public void UpdateBefore() {
            // Drops both caches and discards whatever the current period's result held, including
            // any treatment results; the next Before or After read recomputes from the trees.
            _before = null;
            _after = null;
            //updateBefore() will check on whether _results[CurrentPeriod] is null and re-create if needed
            _results[CurrentPeriod] = new Result(this, CurrentPeriod);
        }

        public void UpdateAfter() {
            // Only the after data is rebuilt, and it replaces earlier after entries in the result.
            // Before data stays as cached, and the result is marked as having different before and
            // after states.
            _after = new ForestData(this);
            if (_results[CurrentPeriod] == null) {
                _results[CurrentPeriod] = new Result(this, CurrentPeriod);
            }

            _results[CurrentPeriod].ClearResultsAfter();
            _results[CurrentPeriod].AddResultAfter(_after);
            _results[CurrentPeriod].SetBeforeAndAfterDifferent();
        }

        public void UpdateTreatment(int? period = null) {
            // Without an argument the current period is used; a missing result is left as it is.
            int StatePeriod = period ?? CurrentPeriod;
            if (_results[StatePeriod] != null) {
                _results[StatePeriod].ClearTreatmentResults();
            }
        }

        private void updateBefore() {
            // The before data goes into the current period's result, created if needed. When no
            // after data exists, after becomes the same object and is recorded too, so an
            // untreated period has identical before and after states.
            _before = new ForestData(this, true);
            if (_results[CurrentPeriod] == null) {
                _results[CurrentPeriod] = new Result(this, CurrentPeriod);
            }

            _results[CurrentPeriod].AddResultBefore(_before);

            if (_after == null) {
                _after = _before;
                _results[CurrentPeriod].AddResultAfter(_after);
            }
        }
        
        public void UpdateBeforeInterpolated(double year) {
            // The current period's result gets the given interpolated year instead of the period's
            // own year.
            UpdateBefore();
            _results[CurrentPeriod].Year = year;
        }

        public void UpdateInterpolated(int newEndPeriod, Action<TreatmentUnit> assignVolume, Action<TreatmentUnit> assignBiomass) {
            // Stepping back one period first means the loop rebuilds the current period as well.
            // For example, from period 2 to end period 4 it processes periods 2, 3 and 4, each one
            // year after the previous, so CurrentPeriod must be at least 1 and the end period must
            // fit in the arrays.
            CurrentPeriod = CurrentPeriod - 1;
            while (CurrentPeriod < newEndPeriod) {
                CurrentPeriod = CurrentPeriod + 1;
                _results[CurrentPeriod] = new Result(this, CurrentPeriod);
                _year[CurrentPeriod] = _year[CurrentPeriod - 1] + 1.0;
                _controlCategoryArray[CurrentPeriod] = _controlCategoryArray[CurrentPeriod - 1];

                // Callbacks run after each prediction unit's before state is updated and before
                // the unit's own cached results are reset.
                foreach (var pred in PredictionUnits) {
                    pred.UpdateBefore();
                }

                if (assignVolume != null) {
                    assignVolume(this);
                }
                if (assignBiomass != null) {
                    assignBiomass(this);
                }

                UpdateBefore();
            }
        }

        public void AddTreatmentProposal(TreatmentProposalSource source, TreatmentProposalCollection proposals) {
            // A new collection for a source replaces any earlier one for that source.
            if (TreatmentProposals == null) {
                TreatmentProposals = new Dictionary<TreatmentProposalSource, TreatmentProposalCollection>();
            }
            TreatmentProposals[source] = proposals;
        }

        public IDictionary<Guid, IDictionary<Guid, T>> GetTreeValues<T>(Func<Tree, T> valueFunc) {
            // Builds a map from prediction unit Guid to tree Guid to value over PredictionUnits,
            // so merged units are used when active; Enumerable.ToDictionary throws if a Guid
            // repeats.
            if (valueFunc == null) {
                throw new ArgumentNullException("valueFunc", "Value function expected");
            }
            return PredictionUnits.ToDictionary(pu => pu.PredictionUnitGuid,
                                         pu => (IDictionary<Guid, T>)pu.Trees.ToDictionary(t => t.TreeGuid,
                                             t => valueFunc(t)));
        }

        #endregion Public properties

        #region ICloneable Members
        /// <summary>
        /// Returns the full clone including prediction units.
        /// </summary>
        object ICloneable.Clone() {
            return Clone();
        }
        #endregion ICloneable Members
        #region IComparable<TreatmentUnit> Members
        public int CompareTo(TreatmentUnit other) {
            // Orders by description; a null other is compared against a null string, so it sorts
            // before this unit.
            return Description.CompareTo(other == null ? null : other.Description);
        }
        #endregion IComparable<TreatmentUnit> Members
        #region IEqualityComparer<TreatmentUnit> Members
        /// <summary>
        /// Two units are equal exactly when their TreatmentUnitGuid values match, so a plain clone
        /// equals its source while units from CloneWithNewGuid do not.
        /// </summary>
        public bool Equals(TreatmentUnit x, TreatmentUnit y) {
            return x.TreatmentUnitGuid.Equals(y.TreatmentUnitGuid);
        }

        public int GetHashCode(TreatmentUnit obj) {
            return obj.TreatmentUnitGuid.GetHashCode();
        }
        #endregion IEqualityComparer<TreatmentUnit> Members
        #region IEquatable<TreatmentUnit> Members
        public bool Equals(TreatmentUnit obj) {
            // Null and objects of another type compare unequal; otherwise equality comes from the
            // Guid comparison.
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }
            return this.Equals(this, obj);
        }
        #endregion IEquatable<TreatmentUnit> Members
        #region Classes

        /// <summary>
        /// An interface that quantifies an object that can adjust the growth of a treatmentunit
        /// </summary>
        public interface IGrowthAdjuster : ICloneable {
            /// <summary>
            /// Return true if the growth adjustment is done before the current periods treatment
            /// </summary>
            bool BeforeTreatment { get; }

            /// <summary>
            /// Perform the adjusting
            /// </summary>
            /// <param name="treatmentUnit"></param>
            /// <returns></returns>
            bool AdjustGrowth(TreatmentUnit treatmentUnit);
        }
        #endregion
    }
}
