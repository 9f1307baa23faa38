/*
 * The part of the treatment model control table that its other files lack: the backing
 * fields of all its properties, the constructor that gives every property its declared default
 * (the DefaultValue and ObjectDefaultValues attributes), and the regeneration, final felling,
 * tree retention and forest fuel settings with the lookups that the regeneration, cleaning and
 * retention code reads. Where a setting declares no default in the callers or comments, the
 * default named here is the plain one: no breeding, no retention, nothing extracted.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public partial class TreatmentModelControlTable
    {
        /// <summary>
        /// These fields back the cleaning, fertilization and thinning properties of the other part
        /// of this class. Each setter passes its field by ref to ChangeProperty, so each has to
        /// stay a field; a ref argument cannot be a property.
        /// </summary>
        private int _numberOfSeedTrees;
        private CleaningModelType _cleaningModelType;
        private HeurekaCleaningConfigurationDictionary _heurekaCleaningConfiguration;
        private bool _deterministicCleaning;
        private MinMax _meanHeightCleaning;
        private double _minStemsCleaned;
        private CleaningSettings _cleaningPine;
        private CleaningSettings _cleaningSpruce;
        private CleaningSettings _cleaningDeciduous;
        private FertilizerSubstance _fertilizerSubstance;
        private double _fertilizerAmount;
        private MinMax _fertilizationSiteIndex;
        private SoilMoistBoolCollection _fertilizationSoilMoistCodes;
        private double _minPropFertilizablePlots;
        private double _minConiferProportion;
        private bool _includeContortaInConiferProportion;
        private double _meanHeightLimitFertilization;
        private double _maxAnnualGrowth;
        private bool _varyThinningIntensity;
        private ThinningDecisionType _thinningDecisionLevel;
        private double _minPropThinnablePlots;
        private double _minDiameterThinning;
        private double _minDiameterSelectionFelling;
        private double _minThinningIntensity;
        private double _maxThinningIntensity;
        private ThinningSystem _thinningType;
        private bool _harvestStriproads;
        private double _stripRoadWidth;
        private double _distanceBetweenStripRoads;
        private ThinningConfigurationManager _thinningConfiguration;
        private ThinningGuideType _thinningGuideType;
        private SKSThinningGuideSettings _basalAreaCalculatorSettingsSKS;
        /// <summary>
        /// The settings for several thinning guides are kept side by side. The constructor creates
        /// each of them, so none is null on a new table, whichever ThinningGuideType is chosen.
        /// </summary>
        private HuginThinningGuideSettings _basalAreaCalculatorSettings;
        private PolynomialThinningGuideSettings _basalAreaCalculatorSettingsPolynomial;
        private StemDensityThinningGuideSettings _stemDensityCalculatorSettings;
        private IngvarThinningGuideSettings _basalAreaCalculatorSettingsIngvar;
        private IngvarThinningGuideVersion _ingvarThinningGuideVersionSpruce;
        private IngvarThinningGuideVersion _ingvarThinningGuideVersionPine;
        private ThinningSpeciesProportionThreshold _thinSpeciesProportionThreshold;
        private double _maxRelativeAgeThinning;
        private double _minHeightThinning;
        private double _maxHeightFirstThinning;
        private double _maxHeightAnyThinning;
        private ThinningGuideReductionFactors _thinningGuideReductionFactors;
        private FirstThinningThresholds _firstThinningThresholds;
        private double _youngStandMaxRelativeAge;
        private double _youngStandMaxAge;
        private double _youngStandMinHeight;
        private double _youngStandMaxHeight;
        private YoungStandThinningType _youngStandThinningType;
        /// <summary>
        /// This is a nullable int, and the constructor sets it to null, so code reading it has to
        /// handle a missing value as well as a number of stems.
        /// </summary>
        private int? _understoreyDensityWhenBiofuelThinning;
        private double _maxDiameterUnderstorey;
        private int _understoreyCleaningStemsThreshold;
        private int _minUnderStoreyStemsRetained;
        /// <summary>
        /// The constructor gives these three the values 0.0, 1.0 and 0.01.
        /// </summary>
        private double _uMin;
        private double _uMax;
        private double _tolerance;
        private SelectionControlParameters _selectionControlParameters;
        private SelectionGuideSettings _selectionGuideCoefficients;
        private double _minDiameterFinalFelling;
        private double _highStumpsCountThinning;
        private HighStumpRetentionPriority _highStumpRetentionPriorityThinning;
        private double _cutStemsToLeaveInForestAfterThinning;
        private double _cutStemsToLeaveInForestAfterFinalFelling;
        private double _checkerboardFellingHeight;
        private int _checkerboardMaxPeriods;
        private bool _useBareLandProposal;
        private double _maxBareLandAllowed;
        private bool _useWindDamageModel;
        private double _probabilityForFinalFelling;
        private double _windThrowProportionOtherStands;
        private double _deadWoodProportionAfterStorm;
        private StormExposureSettings _stormExposure;
        private StormHistorySettings _stormHistory;
        private UnderstoreyCleaningSettings _understoreyCleaningSettings;
        /// <summary>
        /// This initializer runs before the constructor body, and the constructor does not assign
        /// this field again, so a new table starts with true.
        /// </summary>
        private bool _dominantHeightTypeTrees = true;
        private PlantModelType _regenerationModelType;
        private int _regenerationYear;
        private int _soilPreparationYear;
        private int _regenerationYearExtensive;
        private int _coniferCriteria;
        /// <summary>
        /// The constructor never assigns this field, so it keeps the bool default false. That
        /// matches the DefaultValue(false) on UseBreeding.
        /// </summary>
        private bool _useBreeding;
        private bool _calibrateSaplingHeightGrowth;
        private BreedingSpecificationDictionary _breedingSpecifications;
        private RegenerationHeight _heightTargetRegenerationModels;
        private RegenerationSettingsManager _regenerationSettings;
        private SpeciesIntCollection _minFinalFellingAges;
        /// <summary>
        /// The constructor does not assign this field either, so it starts false, as
        /// UseSIManagement's DefaultValue declares.
        /// </summary>
        private bool _useSIManagement;
        private double _rotationAgeAdjustFactor;
        private TreeRetention _finalFellingSeedTrees;
        private TreeRetention _finalFellingShelterWood;
        private SelectionControlParameters _seedTreeControlParameters;
        private RemoveExistingOverstoreyStrategy _removeExistingOverstorey;
        private RemoveExistingOverstoreyStrategy _removeExistingRetentionTrees;
        private double _minPineStemsForSeedTree;
        private double _minPineVolumeForSeedTree;
        /// <summary>
        /// The constructor sets none of these: _retainTrees, _shuffleRetentionClasses,
        /// _retainHighStumps and _retainHighStumpsThinning keep false, and
        /// _treeRetentionConditionValue and _highStumpsCount keep 0.0. Each of those matches its
        /// property's DefaultValue. The enum fields among them keep their type's zero value.
        /// </summary>
        private bool _retainTrees;
        private TreeRetentionCondition _treeRetentionCondition;
        private double _treeRetentionConditionValue;
        private bool _shuffleRetentionClasses;
        private TreeRetentionPriority _treeRetentionPriority;
        private bool _retainHighStumps;
        private double _highStumpsCount;
        private HighStumpRetentionPriority _highStumpRetentionPriority;
        private bool _retainHighStumpsThinning;
        private ForestFuelRestriction _fuelRestriction;
        private ForestFuelUtilization _fuelUtilization;
        private ForestFuelUtilization _forestFuelThinningUtilization;
        private SpeciesBoolCollection _fuelStumpSpecies;

        /// <summary>
        /// Each field is assigned directly rather than through its property, so no change is raised
        /// and the setters' range checks do not run. Every value here still has to fall inside
        /// those checks: MinThinningIntensity 0.2 and MaxThinningIntensity 0.4 both lie in 0.01 to
        /// 1.0, and the two plot proportions of 0.5 lie in 0.0 to 1.0. A default changed here
        /// without its DefaultValue or ObjectDefaultValues attribute no longer matches what the
        /// grid treats as the default.
        /// </summary>
        public TreatmentModelControlTable()
        {
            _numberOfSeedTrees = 70;
            _cleaningModelType = CleaningModelType.HeurekaCleaning;
            // Each reference-type default is a new object, so two tables built by this constructor
            // never share a dictionary, range or settings object. Editing one table's value in
            // place leaves the other table's value as it was.
            _heurekaCleaningConfiguration = new HeurekaCleaningConfigurationDictionary();
            _deterministicCleaning = true;
            // These numbers must match ObjectDefaultValues(typeof(MinMax), 2.0, 6.0) on
            // MeanHeightCleaning. _fertilizationSiteIndex below must likewise match 14.0 and 32.0
            // on SiteIndex.
            _meanHeightCleaning = new MinMax(2.0, 6.0);
            _minStemsCleaned = 500.0;
            // The argument order is the same as in the ObjectDefaultValues attributes: Alfa, Beta,
            // then two integers. Spruce and deciduous share the last pair, 2200 and 2800, while
            // pine has 1700 and 2800.
            _cleaningPine = new CleaningSettings(600d, 80d, 1700, 2800);
            _cleaningSpruce = new CleaningSettings(2000d, 20d, 2200, 2800);
            _cleaningDeciduous = new CleaningSettings(1200d, 25d, 2200, 2800);
            _fertilizerSubstance = FertilizerSubstance.AN;
            _fertilizerAmount = 150d;
            _fertilizationSiteIndex = new MinMax(14.0, 32.0);
            // Four moisture types are passed, each paired with true. Wet is not among them, and
            // the property's attributes list Wet separately with false. The two arrays are matched
            // by position, so they must stay the same length.
            _fertilizationSoilMoistCodes = new SoilMoistBoolCollection(new SoilMoistureType[] { SoilMoistureType.Moist, SoilMoistureType.MesicMoist, SoilMoistureType.Mesic, SoilMoistureType.Dry }, new bool[] { true, true, true, true });
            _minPropFertilizablePlots = 0.5;
            _minConiferProportion = 0.7;
            _includeContortaInConiferProportion = false;
            _meanHeightLimitFertilization = 7d;
            _maxAnnualGrowth = 12d;
            _varyThinningIntensity = true;
            _thinningDecisionLevel = ThinningDecisionType.StandLevel;
            _minPropThinnablePlots = 0.5;
            _minDiameterThinning = 7.0;
            _minDiameterSelectionFelling = 8.0;
            // Min 0.2 is below max 0.4 here. Nothing in the setters keeps that order once either
            // value is edited.
            _minThinningIntensity = 0.2;
            _maxThinningIntensity = 0.4;
            _thinningType = ThinningSystem.StripRoad;
            _harvestStriproads = false;
            _stripRoadWidth = 4.0;
            _distanceBetweenStripRoads = 22.0;
            _thinningConfiguration = new ThinningConfigurationManager();
            _thinningGuideType = ThinningGuideType.SKS;
            _basalAreaCalculatorSettingsSKS = new SKSThinningGuideSettings();
            _basalAreaCalculatorSettings = new HuginThinningGuideSettings();
            _basalAreaCalculatorSettingsPolynomial = new PolynomialThinningGuideSettings();
            _stemDensityCalculatorSettings = new StemDensityThinningGuideSettings();
            _basalAreaCalculatorSettingsIngvar = new IngvarThinningGuideSettings();
            _ingvarThinningGuideVersionSpruce = IngvarThinningGuideVersion.Basic;
            // Spruce and pine get different Ingvar guide versions by default: Basic for spruce,
            // MinusTenPercent for pine.
            _ingvarThinningGuideVersionPine = IngvarThinningGuideVersion.MinusTenPercent;
            _thinSpeciesProportionThreshold = new ThinningSpeciesProportionThreshold(false, SpeciesGroupCode.Spruce, 0.0);
            _maxRelativeAgeThinning = 0.9;
            _minHeightThinning = 10.0;
            _maxHeightFirstThinning = 16.0;
            _maxHeightAnyThinning = 25.0;
            // All six reduction factors start at 1.0.
            _thinningGuideReductionFactors = new ThinningGuideReductionFactors(1.0, 1.0, 1.0, 1.0, 1.0, 1.0);
            _firstThinningThresholds = new FirstThinningThresholds(1600, 1800, 1800);
            _youngStandMaxRelativeAge = 0.6;
            _youngStandMaxAge = 60.0;
            _youngStandMinHeight = 0.0;
            _youngStandMaxHeight = 15.0;
            _youngStandThinningType = YoungStandThinningType.Ordinary;
            // Null here means no understorey density is set for biofuel thinning by default.
            _understoreyDensityWhenBiofuelThinning = null;
            _maxDiameterUnderstorey = 7.0;
            _understoreyCleaningStemsThreshold = 500;
            _minUnderStoreyStemsRetained = 200;
            _uMin = 0.0;
            _uMax = 1.0;
            _tolerance = 0.01;
            _selectionControlParameters = new SelectionControlParameters(0.0, 0.0, 0.1, 0.0, 0.2);
            _selectionGuideCoefficients = new SelectionGuideSettings(-33.75, 6.5, 0.1875);
            _minDiameterFinalFelling = 8.0;
            _highStumpsCountThinning = 3.0d;
            // The thinning and the final felling high-stump priorities are built from different
            // DefaultHighStumpRetentionPriority members: Thinning here, FinalFelling further down.
            // Only the FinalFelling one matches the ObjectDefaultValues shown on
            // HighStumpPriority.
            _highStumpRetentionPriorityThinning = new HighStumpRetentionPriority(HighStumpRetentionPriority.DefaultHighStumpRetentionPriority.Thinning);
            _cutStemsToLeaveInForestAfterThinning = 0.0;
            _cutStemsToLeaveInForestAfterFinalFelling = 0.0;
            _checkerboardFellingHeight = 2.5;
            _checkerboardMaxPeriods = 5;
            _useBareLandProposal = true;
            _maxBareLandAllowed = 0.3;
            _useWindDamageModel = false;
            _probabilityForFinalFelling = 0.64;
            _windThrowProportionOtherStands = 0.35;
            _deadWoodProportionAfterStorm = 0.08;
            _stormExposure = new StormExposureSettings();
            _stormHistory = new StormHistorySettings();
            _understoreyCleaningSettings = new UnderstoreyCleaningSettings(SpeciesGroupCode.Unknown, 100, 7.0, 0.0, 0.0, AreaValueTypeEnum.Absolute, 0.0, 4);
            _regenerationModelType = PlantModelType.Simulation;
            _regenerationYear = 2;
            _soilPreparationYear = 1;
            _regenerationYearExtensive = 5;
            _coniferCriteria = 1000;
            _calibrateSaplingHeightGrowth = true;
            _breedingSpecifications = new BreedingSpecificationDictionary();
            _heightTargetRegenerationModels = new RegenerationHeight();
            _regenerationSettings = new RegenerationSettingsManager();
            _minFinalFellingAges = new SpeciesIntCollection();
            _rotationAgeAdjustFactor = 1.0;
            // The seed-tree and shelterwood retentions share their first, second, fourth and fifth
            // arguments. They differ in species (pine against spruce) and in TypeOfFinalFelling
            // (SeedTree against Shelterwood).
            _finalFellingSeedTrees = new TreeRetention(0.25, 10, SpeciesGroupCode.Pine, true, 0.0, TypeOfFinalFelling.SeedTree);
            _finalFellingShelterWood = new TreeRetention(0.25, 10, SpeciesGroupCode.Spruce, true, 0.0, TypeOfFinalFelling.Shelterwood);
            _seedTreeControlParameters = new SelectionControlParameters();
            // The true argument matches ObjectDefaultValues(typeof(TreeRetentionPriority), true)
            // on RetentionPriority.
            _treeRetentionPriority = new TreeRetentionPriority(true);
            _highStumpRetentionPriority = new HighStumpRetentionPriority(HighStumpRetentionPriority.DefaultHighStumpRetentionPriority.FinalFelling);
            _fuelRestriction = new ForestFuelRestriction(0.0, 0, 0, ForestFuelRestrictionDefaultValues.DefaultKeys, ForestFuelRestrictionDefaultValues.DefaultValues);
            // The final felling and thinning utilizations are separate instances with the same
            // eight zero arguments, so editing the shares for one felling kind does not change the
            // other.
            _fuelUtilization = new ForestFuelUtilization(0, 0, 0, 0, 0, 0, 0, 0);
            _forestFuelThinningUtilization = new ForestFuelUtilization(0, 0, 0, 0, 0, 0, 0, 0);
            _fuelStumpSpecies = new SpeciesBoolCollection();
        }

        #region 02. Regeneration

        /// <summary>
        /// The DefaultValue here, Simulation, is the same value the constructor assigns to
        /// _regenerationModelType.
        /// </summary>
        [Category("02. Regeneration"), Description("Model for simulating regeneration."), DefaultValue(PlantModelType.Simulation),
        DisplayName("Regeneration Model"), PropertyOrder(1)]
        public PlantModelType RegenerationModelType
        {
            get { return _regenerationModelType; }
            set { ChangeProperty(ref _regenerationModelType, value, "RegenerationModelType"); }
        }

        /// <summary>
        /// By default soil preparation comes in year 1, planting or sowing in year 2 and extensive
        /// regeneration in year 5, all counted from final felling. None of these setters checks the
        /// order of the three years against each other.
        /// </summary>
        [Category("02. Regeneration"), Description("Years after final felling until planting, sowing or natural regeneration."),
        DefaultValue(2), DisplayName("Regeneration Year"), PropertyOrder(2)]
        public int RegenerationYear
        {
            get { return _regenerationYear; }
            set { ChangeProperty(ref _regenerationYear, value, "RegenerationYear"); }
        }

        [Category("02. Regeneration"), Description("Years after final felling until soil preparation."),
        DefaultValue(1), DisplayName("Soil Preparation Year"), PropertyOrder(3)]
        public int SoilPreparationYear
        {
            get { return _soilPreparationYear; }
            set { ChangeProperty(ref _soilPreparationYear, value, "SoilPreparationYear"); }
        }

        [Category("02. Regeneration"), Description("Years after final felling until extensive (unaided) regeneration."),
        DefaultValue(5), DisplayName("Regeneration Year Extensive"), PropertyOrder(4)]
        public int RegenerationYearExtensive
        {
            get { return _regenerationYearExtensive; }
            set { ChangeProperty(ref _regenerationYearExtensive, value, "RegenerationYearExtensive"); }
        }

        /// <summary>
        /// The value is an int even though it is shown through UnitTypeConverter with a stems/ha
        /// unit. The default 1000 is an int, so DefaultValue compares against an int.
        /// </summary>
        [Category("02. Regeneration"), Description("Conifer stems (per ha) from which a young stand's conifers make the main stand."),
        DefaultValue(1000), DisplayName("Conifer Criteria"), PropertyOrder(5),
        TypeConverter(typeof(UnitTypeConverter)), Unit("stems/ha")]
        public int ConiferCriteria
        {
            get { return _coniferCriteria; }
            set { ChangeProperty(ref _coniferCriteria, value, "ConiferCriteria"); }
        }

        [Category("02. Regeneration"), Description("Use genetically improved plants."),
        DefaultValue(false), DisplayName("Use Breeding"), PropertyOrder(6)]
        public bool UseBreeding
        {
            get { return _useBreeding; }
            set { ChangeProperty(ref _useBreeding, value, "UseBreeding"); }
        }

        /// <summary>
        /// ObjectDefaultValues is given no extra arguments, matching the parameterless new
        /// BreedingSpecificationDictionary() in the constructor. The same pairing holds for
        /// RegenerationHeight and RegenerationSettingsManager.
        /// </summary>
        [Category("02. Regeneration"), Description("Breeding level and increased production per species."),
        DisplayName("Breeding Specifications"), PropertyOrder(7), TypeConverter(typeof(OpenDialogTypeConverter)),
        ObjectDefaultValues(typeof(BreedingSpecificationDictionary))]
        public BreedingSpecificationDictionary BreedingSpecifications
        {
            get { return _breedingSpecifications; }
            set { ChangeProperty(ref _breedingSpecifications, value, "BreedingSpecifications"); }
        }

        [Category("02. Regeneration"), Description("Mean height per regeneration type that the regeneration model aims for."),
        DisplayName("Height Target Regeneration Models"), PropertyOrder(8), TypeConverter(typeof(OpenDialogTypeConverter)),
        ObjectDefaultValues(typeof(RegenerationHeight))]
        public RegenerationHeight HeightTargetRegenerationModels
        {
            get { return _heightTargetRegenerationModels; }
            set { ChangeProperty(ref _heightTargetRegenerationModels, value, "HeightTargetRegenerationModels"); }
        }

        [Category("02. Regeneration"), Description("Regeneration method, species and plants per site."),
        DisplayName("Regeneration Settings"), PropertyOrder(9), TypeConverter(typeof(OpenDialogTypeConverter)),
        ObjectDefaultValues(typeof(RegenerationSettingsManager))]
        public RegenerationSettingsManager RegenerationSettingsManager
        {
            get { return _regenerationSettings; }
            set { ChangeProperty(ref _regenerationSettings, value, "RegenerationSettingsManager"); }
        }

        [Category("02. Regeneration"), Description("Calibrate the height growth of saplings against the regeneration model."),
        DefaultValue(true), DisplayName("Calibrate Sapling Height Growth"), PropertyOrder(10)]
        public bool CalibrateSaplingHeightGrowth
        {
            get { return _calibrateSaplingHeightGrowth; }
            set { ChangeProperty(ref _calibrateSaplingHeightGrowth, value, "CalibrateSaplingHeightGrowth"); }
        }

        /// <summary>
        /// The regeneration settings' first match for the unit's site.
        /// </summary>
        public RegenerationSpecification GetRegenerationSpecificationForTreatmentUnit(TreatmentUnit treatmentUnit)
        {
            // The lookup takes the site species, site index, soil moisture and vegetation type of
            // the unit's site. It also takes the regeneration species of the unit's Before state
            // and this table, so the settings manager can read other values of this table while
            // matching.
            var site = treatmentUnit.SiteData;
            return _regenerationSettings.GetFirstMatch(site.SiteIndexSpecies, treatmentUnit.Before.RegenerationSpecies,
                treatmentUnit.Before.SiteIndex, site.SoilMoistCode, site.VegetationTypeCode, this);
        }

        /// <summary>
        /// This forwards straight to the regeneration settings. The tuple is returned exactly as
        /// the settings manager produced it.
        /// </summary>
        public Tuple<int, double?> GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode species, double siteIndex)
        {
            return _regenerationSettings.NumPlantsForSiteIndexSpeciesAndSI(species, siteIndex);
        }

        /// <summary>
        /// This overload only picks the site index from the unit's Before state and calls the
        /// species-and-number overload. For example, a unit with Before.SiteIndex 24 gives the same
        /// result as calling with 24 directly.
        /// </summary>
        public Tuple<int, double?> GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode species, TreatmentUnit treatmentUnit)
        {
            return GetNumberOfPlantsForSpeciesAndSI(species, treatmentUnit.Before.SiteIndex);
        }

        /// <summary>
        /// The stems a cleaning aims for (the recommended stems of the cleaning settings) for the
        /// species of the regeneration, or the unit's dominant species.
        /// </summary>
        public double GetIdealNumberOfCropTrees(TreatmentUnit treatmentUnit, RegenerationSpecification specification)
        {
            // If specification is null, or its SpeciesToPlant is null, the null-conditional and ??
            // operators fall back to the dominant species of the unit's Before state.
            var species = specification?.SpeciesToPlant ?? treatmentUnit.Before.DominantSpecies;
            // A new CleaningRecommendedStem is built on this table for each call, so the result
            // follows the current CleaningPine, CleaningSpruce and CleaningDeciduous settings.
            return new CleaningRecommendedStem(this).GetRecStem(treatmentUnit, species);
        }

        /// <summary>
        /// The site index (SIS, m) the cleaning settings use for a species: spruce's for spruce,
        /// pine's for all others.
        /// </summary>
        public double GetSiteIndexToUse(TreatmentUnit treatmentUnit, SpeciesGroupCode species)
        {
            // Only spruce maps to SiteIndexSpruce. Every other species, contorta and the
            // broadleaves included, gets SiteIndexPine. Both values come from the unit's Before
            // state.
            return species == SpeciesGroupCode.Spruce ? treatmentUnit.Before.SiteIndexSpruce : treatmentUnit.Before.SiteIndexPine;
        }

        #endregion

        #region 05. Final Felling

        /// <summary>
        /// Every species attribute declares 0. Under the rule in the description, a table left at
        /// these defaults stops with a model error for any stand, unless the user enters a minimum
        /// age for its species.
        /// </summary>
        [Category("05. Final Felling"), Description("Minimum final felling age per species (years); a stand whose regeneration species has none (0) stops with a model error, as the legal minimum ages are not available."),
        DisplayName("Min Final Felling Ages"), PropertyOrder(10), ObjectDefaultValues(typeof(SpeciesIntCollection))]
        [Species(SpeciesGroupCode.Pine, 0)]
        [Species(SpeciesGroupCode.Spruce, 0)]
        [Species(SpeciesGroupCode.Birch, 0)]
        [Species(SpeciesGroupCode.Aspen, 0)]
        [Species(SpeciesGroupCode.Oak, 0)]
        [Species(SpeciesGroupCode.Beech, 0)]
        [Species(SpeciesGroupCode.SouthernBroadleaf, 0)]
        [Species(SpeciesGroupCode.Contorta, 0)]
        [Species(SpeciesGroupCode.OtherBroadleaf, 0)]
        [Species(SpeciesGroupCode.Larch, 0)]
        public SpeciesIntCollection MinFinalFellingAges
        {
            get { return _minFinalFellingAges; }
            set { ChangeProperty(ref _minFinalFellingAges, value, "MinFinalFellingAges"); }
        }

        [Category("05. Final Felling"), Description("Adjust the site index by the site index management when computing the minimum final felling age."),
        DefaultValue(false), DisplayName("Use Site Index Management"), PropertyOrder(11)]
        public bool UseSIManagement
        {
            get { return _useSIManagement; }
            set { ChangeProperty(ref _useSIManagement, value, "UseSIManagement"); }
        }

        [Category("05. Final Felling"), Description("Factor on the minimum final felling age."),
        DefaultValue(1.0), DisplayName("Rotation Age Adjust Factor"), PropertyOrder(12)]
        public double RotationAgeAdjustFactor
        {
            get { return _rotationAgeAdjustFactor; }
            set { ChangeProperty(ref _rotationAgeAdjustFactor, value, "RotationAgeAdjustFactor"); }
        }

        /// <summary>
        /// These retention settings have no ObjectDefaultValues attribute. Their defaults are only
        /// the TreeRetention objects built in the constructor, and they are shown through
        /// DefaultValueObjectConverter.
        /// </summary>
        [Category("05. Final Felling"), Description("Seed trees left in a final felling with seed trees."),
        DisplayName("Seed Trees"), PropertyOrder(13), TypeConverter(typeof(DefaultValueObjectConverter))]
        public TreeRetention FinalFellingSeedTrees
        {
            get { return _finalFellingSeedTrees; }
            set { ChangeProperty(ref _finalFellingSeedTrees, value, "FinalFellingSeedTrees"); }
        }

        [Category("05. Final Felling"), Description("Shelter trees left in a final felling with shelter wood."),
        DisplayName("Shelter Wood"), PropertyOrder(14), TypeConverter(typeof(DefaultValueObjectConverter))]
        public TreeRetention FinalFellingShelterWood
        {
            get { return _finalFellingShelterWood; }
            set { ChangeProperty(ref _finalFellingShelterWood, value, "FinalFellingShelterWood"); }
        }

        [Category("05. Final Felling"), Description("Selection parameters of the seed tree felling."),
        DisplayName("Seed Tree Control Parameters"), PropertyOrder(15), TypeConverter(typeof(DefaultValueObjectConverter))]
        public SelectionControlParameters SeedTreeControlParameter
        {
            get { return _seedTreeControlParameters; }
            set { ChangeProperty(ref _seedTreeControlParameters, value, "SeedTreeControlParameter"); }
        }

        /// <summary>
        /// RemoveExistingOverstorey and RemoveExistingRetentionTrees share one enum and one
        /// declared default, Leave. The constructor assigns neither field.
        /// </summary>
        [Category("05. Final Felling"), Description("What to do with an overstorey left from an earlier felling."),
        DefaultValue(RemoveExistingOverstoreyStrategy.Leave), DisplayName("Existing Overstorey"), PropertyOrder(16)]
        public RemoveExistingOverstoreyStrategy RemoveExistingOverstorey
        {
            get { return _removeExistingOverstorey; }
            set { ChangeProperty(ref _removeExistingOverstorey, value, "RemoveExistingOverstorey"); }
        }

        [Category("05. Final Felling"), Description("What to do with retention trees left from an earlier felling."),
        DefaultValue(RemoveExistingOverstoreyStrategy.Leave), DisplayName("Existing Retention Trees"), PropertyOrder(17)]
        public RemoveExistingOverstoreyStrategy RemoveExistingRetentionTrees
        {
            get { return _removeExistingRetentionTrees; }
            set { ChangeProperty(ref _removeExistingRetentionTrees, value, "RemoveExistingRetentionTrees"); }
        }

        /// <summary>
        /// The final felling that the regeneration settings give for the unit's site.
        /// </summary>
        public TypeOfFinalFelling GetTypeOfFinalFelling(TreatmentUnit treatmentUnit)
        {
            // Unlike GetRegenerationSpecificationForTreatmentUnit, this lookup passes neither the
            // regeneration species nor this table. It uses only the site species, site index, soil
            // moisture and vegetation type.
            var site = treatmentUnit.SiteData;
            return _regenerationSettings.GetFinalFelling(site.SiteIndexSpecies, treatmentUnit.Before.SiteIndex, site.SoilMoistCode, site.VegetationTypeCode);
        }

        #endregion

        #region 08. Nature Conservation

        [Category("08.1 Tree Retention"), Description("Leave retention trees at final felling."),
        DefaultValue(false), DisplayName("Retain Trees"), PropertyOrder(1)]
        public bool RetainTrees
        {
            get { return _retainTrees; }
            set { ChangeProperty(ref _retainTrees, value, "RetainTrees"); }
        }

        [Category("08.1 Tree Retention"), Description("How the amount of retention trees is given."),
        DefaultValue(TreeRetentionCondition.TreesPerArea), DisplayName("Retention Condition"), PropertyOrder(2)]
        public TreeRetentionCondition TreeRetentionCondition
        {
            get { return _treeRetentionCondition; }
            set { ChangeProperty(ref _treeRetentionCondition, value, "TreeRetentionCondition"); }
        }

        /// <summary>
        /// The amount of retention trees in the unit of TreeRetentionCondition; the four
        /// properties below show it under the unit's name.
        /// </summary>
        [Browsable(false)]
        public double TreeRetentionConditionValue
        {
            // The four unit-named properties below all read and write this one value. Setting
            // RetainedTreeCount to 20 makes RetainTreeVolume read 20 as well, and the change is
            // always reported under TreeRetentionConditionValue.
            get { return _treeRetentionConditionValue; }
            set { ChangeProperty(ref _treeRetentionConditionValue, value, "TreeRetentionConditionValue"); }
        }

        /// <summary>
        /// The four views share category and PropertyOrder(3). Each only forwards to
        /// TreeRetentionConditionValue, so which unit the number means is decided by
        /// TreeRetentionCondition alone.
        /// </summary>
        [Category("08.1 Tree Retention"), Description("Retention trees per hectare."), DefaultValue(0.0),
        DisplayName("Retained Trees/ha"), PropertyOrder(3), TypeConverter(typeof(UnitTypeConverter)), Unit("stems/ha")]
        public double RetainedTreeCountDensity { get { return TreeRetentionConditionValue; } set { TreeRetentionConditionValue = value; } }

        [Category("08.1 Tree Retention"), Description("Retention trees per treatment unit."), DefaultValue(0.0),
        DisplayName("Retained Trees"), PropertyOrder(3), TypeConverter(typeof(UnitTypeConverter)), Unit("stems")]
        public double RetainedTreeCount { get { return TreeRetentionConditionValue; } set { TreeRetentionConditionValue = value; } }

        [Category("08.1 Tree Retention"), Description("Retention volume per hectare."), DefaultValue(0.0),
        DisplayName("Retained Volume/ha"), PropertyOrder(3), TypeConverter(typeof(UnitTypeConverter)), Unit("m3sk/ha")]
        public double RetainTreeVolumeDensity { get { return TreeRetentionConditionValue; } set { TreeRetentionConditionValue = value; } }

        [Category("08.1 Tree Retention"), Description("Retention volume per treatment unit."), DefaultValue(0.0),
        DisplayName("Retained Volume"), PropertyOrder(3), TypeConverter(typeof(UnitTypeConverter)), Unit("m3sk")]
        public double RetainTreeVolume { get { return TreeRetentionConditionValue; } set { TreeRetentionConditionValue = value; } }

        [Category("08.1 Tree Retention"), Description("Shuffle the trees within each diameter class when choosing retention trees."),
        DefaultValue(false), DisplayName("Shuffle Retention Classes"), PropertyOrder(4)]
        public bool ShuffleRetentionClasses
        {
            get { return _shuffleRetentionClasses; }
            set { ChangeProperty(ref _shuffleRetentionClasses, value, "ShuffleRetentionClasses"); }
        }

        [Category("08.1 Tree Retention"), Description("Species order and minimum diameters of retention trees."),
        DisplayName("Retention Priority"), PropertyOrder(5), TypeConverter(typeof(OpenDialogTypeConverter)),
        ObjectDefaultValues(typeof(TreeRetentionPriority), true)]
        public TreeRetentionPriority RetentionPriority
        {
            get { return _treeRetentionPriority; }
            set { ChangeProperty(ref _treeRetentionPriority, value, "RetentionPriority"); }
        }

        [Category("08.2 High Stumps"), Description("Leave high stumps at final felling."),
        DefaultValue(false), DisplayName("Retain High Stumps"), PropertyOrder(1)]
        public bool RetainHighStumps
        {
            get { return _retainHighStumps; }
            set { ChangeProperty(ref _retainHighStumps, value, "RetainHighStumps"); }
        }

        /// <summary>
        /// This count is for final felling only. The thinning count lives in
        /// _highStumpsCountThinning, which starts at 3.0 while this one starts at 0.0.
        /// </summary>
        [Category("08.2 High Stumps"), Description("High stumps per hectare at final felling."), DefaultValue(0.0),
        DisplayName("High Stumps/ha"), PropertyOrder(2), TypeConverter(typeof(UnitTypeConverter)), Unit("stems/ha")]
        public double HighStumpsCount
        {
            get { return _highStumpsCount; }
            set { ChangeProperty(ref _highStumpsCount, value, "HighStumpsCount"); }
        }

        [Category("08.2 High Stumps"), Description("Species order and minimum diameters of high stumps at final felling."),
        DisplayName("High Stump Priority"), PropertyOrder(3), TypeConverter(typeof(OpenDialogTypeConverter)),
        ObjectDefaultValues(typeof(HighStumpRetentionPriority), HighStumpRetentionPriority.DefaultHighStumpRetentionPriority.FinalFelling)]
        public HighStumpRetentionPriority HighStumpPriority
        {
            get { return _highStumpRetentionPriority; }
            set { ChangeProperty(ref _highStumpRetentionPriority, value, "HighStumpPriority"); }
        }

        /// <summary>
        /// This flag is independent of RetainHighStumps, so high stumps can be left at thinning, at
        /// final felling, at both or at neither.
        /// </summary>
        [Category("08.3 High Stumps when Thinning"), Description("Leave high stumps at thinning."),
        DefaultValue(false), DisplayName("Retain High Stumps"), PropertyOrder(401)]
        public bool RetainHighStumpsThinning
        {
            get { return _retainHighStumpsThinning; }
            set { ChangeProperty(ref _retainHighStumpsThinning, value, "RetainHighStumpsThinning"); }
        }

        #endregion

        #region 07. Forest Fuel

        /// <summary>
        /// The restriction starts with zero numeric arguments, plus the keys and values taken from
        /// ForestFuelRestrictionDefaultValues.
        /// </summary>
        [Category("07. Forest Fuel"), Description("Where harvest residues and stumps may be extracted."),
        DisplayName("Restrictions"), PropertyOrder(1), TypeConverter(typeof(DefaultValueObjectConverter))]
        public ForestFuelRestriction Restrictions
        {
            get { return _fuelRestriction; }
            set { ChangeProperty(ref _fuelRestriction, value, "Restrictions"); }
        }

        [Category("07. Forest Fuel"), Description("Shares of the residues extracted at final felling."),
        DisplayName("Utilization Final Felling"), PropertyOrder(2), TypeConverter(typeof(DefaultValueObjectConverter))]
        public ForestFuelUtilization Utilization
        {
            get { return _fuelUtilization; }
            set { ChangeProperty(ref _fuelUtilization, value, "Utilization"); }
        }

        [Category("07. Forest Fuel"), Description("Shares of the residues extracted at thinning."),
        DisplayName("Utilization Thinning"), PropertyOrder(3), TypeConverter(typeof(DefaultValueObjectConverter))]
        public ForestFuelUtilization ForestFuelThinningUtilization
        {
            get { return _forestFuelThinningUtilization; }
            set { ChangeProperty(ref _forestFuelThinningUtilization, value, "ForestFuelThinningUtilization"); }
        }

        /// <summary>
        /// The constructor starts this collection empty through its parameterless constructor, and
        /// no species attributes are declared here.
        /// </summary>
        [Category("07. Forest Fuel"), Description("Species whose stumps are extracted."),
        DisplayName("Stump Extraction"), PropertyOrder(4), TypeConverter(typeof(DefaultValueObjectConverter))]
        public SpeciesBoolCollection ForestFuelStumpExtraction
        {
            get { return _fuelStumpSpecies; }
            set { ChangeProperty(ref _fuelStumpSpecies, value, "ForestFuelStumpExtraction"); }
        }

        #endregion

        /// <summary>
        /// The older Heureka thinning model's relative diameter.
        /// </summary>
        [Browsable(false)]
        public RelativeDiameterSettings RelativeDiameter { get; set; } = new RelativeDiameterSettings(1.0, 1.0);

    }
}
