/*
 * The production model control table: which growth, height, age, volume, mortality and sapling
 * models the simulation uses (plugins chosen by name), their settings and the adjustment factors.
 * Every property starts at its declared default. The Construct methods build the chosen plugin
 * with the table's stored plugin settings, trying constructors that take nothing, this table,
 * the control category, or both.
 */
using System;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel.Mortality;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Holds one setting per simulation choice, each in a private field that the constructor fills
    /// and a property setter updates through ChangeProperty, with attributes giving the property
    /// grid its category, order, description and default. Nine string properties name plugins; each
    /// has a Construct method that hands its name and the expected plugin type to the shared
    /// construct helper. That helper looks the name up only when called and throws a configuration
    /// error for an unknown name. Clone makes a memberwise copy and then gives the copy its own
    /// instances of the three mutable settings objects.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    [Description("Production Model")]
    [HelpPage("ControlTable_Production_Model", HelpPageType.Help)]
    [ControlTable(AddAutomatically = true, Category = ControlCategoryType.ControlCategory)]
    public class ProductionModelControlTable : ControlTable, IProductionModelControlTable, ICloneable
    {
        /// <summary>
        /// Backing fields for the properties below. In this class they are written only by the
        /// constructor, by the property setters and by Clone. The plugin-name strings are not
        /// checked when they are set: an unknown name fails only when the matching Construct method
        /// runs.
        /// </summary>
        private string _treeGrowthModel;
        private string _standGrowthModel;
        private bool _includeThinningEffect;
        private double _siteIndexAdjustmentFactor;
        private double _standGrowthElfvingMinDiameter;
        private double _minDiameter;
        private bool _deterministicSimulation;
        /// <summary>
        /// Mutable settings object held by reference; Clone replaces the clone's reference with a
        /// copy so the two tables don't share it.
        /// </summary>
        private AdjustmentFactorsSettingsManager _adjustmentFactors;
        private string _initialHeightModel;
        private string _growthHeightModel;
        private InitialSource _initialHeightSource;
        private string _treeAgeModel;
        private string _ageToBreastHeightModelName;
        private AgeSettingType _ageSetting;
        private bool _calibrateAgeYoungStands;
        private double _maxAgeIngrownTrees;
        private string _volumeModel;
        private MortalityImplementationType _mortalityModel;
        private string _mortalitySingleTreeModel;
        private bool _calibrateBengtsson;
        private bool _calibrateSoderberg;
        /// <summary>
        /// Mutable per-species settings held by reference, one per window after felling; Clone
        /// gives the clone its own copies.
        /// </summary>
        private DeadWoodSpeciesCollectionSettings _mortalityRetainedTreesYear1_5;
        private DeadWoodSpeciesCollectionSettings _mortalityRetainedTreesYear6_10;
        private bool _additionalMortality;
        private double _additionalMortalityYear1_5;
        private double _additionalMortalityYear6_10;
        private double _additionalMortalityFFApplicableFactor;
        private bool _adjustMortalityInSetAsides;
        private SetAsideMortalityFunction _setAsidesMortalityFunction;
        private double _mortalityInPartialSetAsides1_5;
        private double _mortalityInPartialSetAsides6_10;
        private double _heightThresholdSaplingToTreePlot;
        private string _saplingDiameterModel;
        private SaplingHeightGrowthModelType _saplingHeightGrowthModel;
        private IngrowthModelType _ingrowthModel;

        /// <summary>
        /// Sets every field to the value named in the DefaultValue or ObjectDefaultValues attribute
        /// of its property. A designer compares the current value against that attribute to decide
        /// what counts as changed, so a default changed here must be changed there too.
        /// </summary>
        public ProductionModelControlTable()
        {
            _treeGrowthModel = "Matsala et al. 2026";
            _standGrowthModel = "Elfving 2009";
            _includeThinningEffect = true;
            _siteIndexAdjustmentFactor = 1.0;
            _standGrowthElfvingMinDiameter = 0.0;
            _minDiameter = 0.0;
            _deterministicSimulation = true;
            // Built with no arguments, matching
            // ObjectDefaultValues(typeof(AdjustmentFactorsSettingsManager)), which names the type
            // without argument values.
            _adjustmentFactors = new AdjustmentFactorsSettingsManager();
            _initialHeightModel = "Söderberg Tree Age";
            _growthHeightModel = "Söderberg Tree Age";
            _initialHeightSource = InitialSource.FromDatabase;
            _treeAgeModel = "Tree Age Varnholt";
            _ageToBreastHeightModelName = "Default";
            _ageSetting = AgeSettingType.Chronological;
            _calibrateAgeYoungStands = false;
            _maxAgeIngrownTrees = 0.0;
            _volumeModel = "Brandel Lesser";
            _mortalityModel = MortalityImplementationType.Deterministic;
            _mortalitySingleTreeModel = "Elfving";
            _calibrateBengtsson = false;
            _calibrateSoderberg = false;
            // Two separate instances, both built with 0d to match the ObjectDefaultValues
            // attributes, so editing one window's settings leaves the other unchanged.
            _mortalityRetainedTreesYear1_5 = new DeadWoodSpeciesCollectionSettings(0d);
            _mortalityRetainedTreesYear6_10 = new DeadWoodSpeciesCollectionSettings(0d);
            _additionalMortality = false;
            _additionalMortalityYear1_5 = 0.0;
            _additionalMortalityYear6_10 = 0.0;
            _additionalMortalityFFApplicableFactor = 1.0;
            _adjustMortalityInSetAsides = false;
            _setAsidesMortalityFunction = SetAsideMortalityFunction.FixedMortality;
            _mortalityInPartialSetAsides1_5 = 0.0;
            _mortalityInPartialSetAsides6_10 = 0.0;
            _heightThresholdSaplingToTreePlot = 2.0;
            _saplingDiameterModel = "Fahlvik Nyström";
            _saplingHeightGrowthModel = SaplingHeightGrowthModelType.NystromSingleTree;
            _ingrowthModel = IngrowthModelType.None;
        }

        /// <summary>
        /// The generic argument of PluginTypeConverter is the same type that
        /// ConstructTreeGrowthModel asks for. The same pairing holds for every plugin-name
        /// property, so a name picked in the grid resolves under the type the Construct method
        /// expects.
        /// </summary>
        [Category("01. Growth"), Description("Single-tree diameter growth model."), DisplayName("TreeGrowthModel"), PropertyOrder(1), DefaultValue("Matsala et al. 2026"), TypeConverter(typeof(PluginTypeConverter<ITreeGrowth>))]
        public string TreeGrowthModel
        {
            get { return _treeGrowthModel; }
            // The string literal equals the property name, as in every other setter here; keep
            // them in step when renaming a property.
            set { ChangeProperty(ref _treeGrowthModel, value, "TreeGrowthModel"); }
        }

        [Category("01. Growth"), Description("Stand growth model that calibrates the single-tree growth."), DisplayName("StandGrowthModel"), PropertyOrder(2), DefaultValue("Elfving 2009"), TypeConverter(typeof(PluginTypeConverter<IStandGrowth>))]
        public string StandGrowthModel
        {
            get { return _standGrowthModel; }
            set { ChangeProperty(ref _standGrowthModel, value, "StandGrowthModel"); }
        }

        [Category("01. Growth"), Description("Raise growth after thinning (Elfving thinning effect)."), DisplayName("IncludeThinningEffect"), PropertyOrder(3), DefaultValue(true)]
        public bool IncludeThinningEffect
        {
            get { return _includeThinningEffect; }
            set { ChangeProperty(ref _includeThinningEffect, value, "IncludeThinningEffect"); }
        }

        /// <summary>
        /// A plain multiplier stored as given; the default of 1.0 leaves the site index unchanged.
        /// </summary>
        [Category("01. Growth"), Description("Factor on the site index read by the growth, height and mortality models."), DisplayName("SiteIndexAdjustmentFactor"), PropertyOrder(4), DefaultValue(1.0)]
        public double SiteIndexAdjustmentFactor
        {
            get { return _siteIndexAdjustmentFactor; }
            set { ChangeProperty(ref _siteIndexAdjustmentFactor, value, "SiteIndexAdjustmentFactor"); }
        }

        [Category("01. Growth"), Description("Trees below this diameter (cm) are left out of the stand growth calibration."), DisplayName("StandGrowthElfvingMinDiameter"), PropertyOrder(5), DefaultValue(0.0)]
        public double StandGrowthElfvingMinDiameter
        {
            get { return _standGrowthElfvingMinDiameter; }
            set { ChangeProperty(ref _standGrowthElfvingMinDiameter, value, "StandGrowthElfvingMinDiameter"); }
        }

        [Category("01. Growth"), Description("Smallest diameter (cm) of a tree in the tree lists."), DisplayName("MinDiameter"), PropertyOrder(6), DefaultValue(0.0)]
        public double MinDiameter
        {
            get { return _minDiameter; }
            set { ChangeProperty(ref _minDiameter, value, "MinDiameter"); }
        }

        [Category("01. Growth"), Description("Deterministic application of the models; otherwise random variation is drawn."), DisplayName("DeterministicSimulation"), PropertyOrder(7), DefaultValue(true)]
        public bool DeterministicSimulation
        {
            get { return _deterministicSimulation; }
            set { ChangeProperty(ref _deterministicSimulation, value, "DeterministicSimulation"); }
        }

        /// <summary>
        /// Clone calls Clone on whatever instance this holds, so the value must not be null when
        /// the table is cloned.
        /// </summary>
        [Category("01. Growth"), Description("Adjustment factors on basal area growth, height growth and mortality."), DisplayName("AdjustmentFactors"), PropertyOrder(8), ObjectDefaultValues(typeof(AdjustmentFactorsSettingsManager)), TypeConverter(typeof(OpenDialogTypeConverter))]
        public AdjustmentFactorsSettingsManager AdjustmentFactors
        {
            get { return _adjustmentFactors; }
            set { ChangeProperty(ref _adjustmentFactors, value, "AdjustmentFactors"); }
        }

        /// <summary>
        /// This and GrowthHeightModel may name the same plugin. Each has its own Construct method,
        /// and each call to one of them goes through construct again.
        /// </summary>
        [Category("02. Height"), Description("Model for trees without a measured height."), DisplayName("InitialHeightModel"), PropertyOrder(1), DefaultValue("Söderberg Tree Age"), TypeConverter(typeof(PluginTypeConverter<ITreeHeight>))]
        public string InitialHeightModel
        {
            get { return _initialHeightModel; }
            set { ChangeProperty(ref _initialHeightModel, value, "InitialHeightModel"); }
        }

        [Category("02. Height"), Description("Model for the height of trees after growth."), DisplayName("GrowthHeightModel"), PropertyOrder(2), DefaultValue("Söderberg Tree Age"), TypeConverter(typeof(PluginTypeConverter<ITreeHeight>))]
        public string GrowthHeightModel
        {
            get { return _growthHeightModel; }
            set { ChangeProperty(ref _growthHeightModel, value, "GrowthHeightModel"); }
        }

        /// <summary>
        /// An enum setting, not a plugin name, so no Construct method reads it.
        /// </summary>
        [Category("02. Height"), Description("Use measured heights where present, or the model for all trees."), DisplayName("InitialHeightSource"), PropertyOrder(3), DefaultValue(InitialSource.FromDatabase)]
        public InitialSource InitialHeightSource
        {
            get { return _initialHeightSource; }
            set { ChangeProperty(ref _initialHeightSource, value, "InitialHeightSource"); }
        }

        /// <summary>
        /// Resolved by ConstructTreeAgeModel; the three age settings after it are plain values
        /// passed to no plugin lookup in this class.
        /// </summary>
        [Category("03. Age"), Description("Model for the age of trees without a measured age."), DisplayName("TreeAgeModel"), PropertyOrder(1), DefaultValue("Tree Age Varnholt"), TypeConverter(typeof(PluginTypeConverter<ITreeAge>))]
        public string TreeAgeModel
        {
            get { return _treeAgeModel; }
            set { ChangeProperty(ref _treeAgeModel, value, "TreeAgeModel"); }
        }

        [Category("03. Age"), Description("Model for the years to breast height."), DisplayName("AgeToBreastHeightModelName"), PropertyOrder(2), DefaultValue("Default"), TypeConverter(typeof(PluginTypeConverter<IAgeToBreastHeight>))]
        public string AgeToBreastHeightModelName
        {
            get { return _ageToBreastHeightModelName; }
            set { ChangeProperty(ref _ageToBreastHeightModelName, value, "AgeToBreastHeightModelName"); }
        }

        [Category("03. Age"), Description("Age the growth models count with."), DisplayName("AgeSetting"), PropertyOrder(3), DefaultValue(AgeSettingType.Chronological)]
        public AgeSettingType AgeSetting
        {
            get { return _ageSetting; }
            set { ChangeProperty(ref _ageSetting, value, "AgeSetting"); }
        }

        [Category("03. Age"), Description("Calibrate tree ages on regeneration plots."), DisplayName("CalibrateAgeYoungStands"), PropertyOrder(4), DefaultValue(false)]
        public bool CalibrateAgeYoungStands
        {
            get { return _calibrateAgeYoungStands; }
            set { ChangeProperty(ref _calibrateAgeYoungStands, value, "CalibrateAgeYoungStands"); }
        }

        /// <summary>
        /// A double compared against nothing in this class; by its description, 0 means no limit
        /// rather than an age of zero.
        /// </summary>
        [Category("03. Age"), Description("Highest age given to ingrown trees (0: no limit)."), DisplayName("MaxAgeIngrownTrees"), PropertyOrder(5), DefaultValue(0.0)]
        public double MaxAgeIngrownTrees
        {
            get { return _maxAgeIngrownTrees; }
            set { ChangeProperty(ref _maxAgeIngrownTrees, value, "MaxAgeIngrownTrees"); }
        }

        /// <summary>
        /// Unlike the other plugin settings, this pairs with an abstract base class,
        /// TreeVolumeBase, rather than an interface; construct accepts it because its constraint
        /// asks only for a class implementing IPlugin.
        /// </summary>
        [Category("04. Volume"), Description("Single-tree volume model."), DisplayName("VolumeModel"), PropertyOrder(1), DefaultValue("Brandel Lesser"), TypeConverter(typeof(PluginTypeConverter<TreeVolumeBase>))]
        public string VolumeModel
        {
            get { return _volumeModel; }
            set { ChangeProperty(ref _volumeModel, value, "VolumeModel"); }
        }

        /// <summary>
        /// An enum choosing how mortality is applied, separate from MortalitySingleTreeModel, which
        /// names the plugin that gives the probabilities.
        /// </summary>
        [Category("05. Mortality"), Description("Deterministic: the probability is the dead share; stochastic: stems die by draws."), DisplayName("MortalityModel"), PropertyOrder(1), DefaultValue(MortalityImplementationType.Deterministic)]
        public MortalityImplementationType MortalityModel
        {
            get { return _mortalityModel; }
            set { ChangeProperty(ref _mortalityModel, value, "MortalityModel"); }
        }

        [Category("05. Mortality"), Description("Single-tree mortality model."), DisplayName("MortalitySingleTreeModel"), PropertyOrder(2), DefaultValue("Elfving"), TypeConverter(typeof(PluginTypeConverter<IMortalitySingleTreeModel>))]
        public string MortalitySingleTreeModel
        {
            get { return _mortalitySingleTreeModel; }
            set { ChangeProperty(ref _mortalitySingleTreeModel, value, "MortalitySingleTreeModel"); }
        }

        [Category("05. Mortality"), Description("Calibrate the single-tree mortality against the Bengtsson model."), DisplayName("CalibrateBengtsson"), PropertyOrder(3), DefaultValue(false)]
        public bool CalibrateBengtsson
        {
            get { return _calibrateBengtsson; }
            set { ChangeProperty(ref _calibrateBengtsson, value, "CalibrateBengtsson"); }
        }

        [Category("05. Mortality"), Description("Calibrate the single-tree mortality against the Söderberg model."), DisplayName("CalibrateSoderberg"), PropertyOrder(4), DefaultValue(false)]
        public bool CalibrateSoderberg
        {
            get { return _calibrateSoderberg; }
            set { ChangeProperty(ref _calibrateSoderberg, value, "CalibrateSoderberg"); }
        }

        /// <summary>
        /// ObjectDefaultValues passes 0d to the settings type, the same argument the constructor
        /// uses.
        /// </summary>
        [Category("05. Mortality"), Description("Mortality per species of retained trees the first five years after felling."), DisplayName("MortalityRetainedTreesYear1_5"), PropertyOrder(5), ObjectDefaultValues(typeof(DeadWoodSpeciesCollectionSettings), 0d)]
        public DeadWoodSpeciesCollectionSettings MortalityRetainedTreesYear1_5
        {
            get { return _mortalityRetainedTreesYear1_5; }
            set { ChangeProperty(ref _mortalityRetainedTreesYear1_5, value, "MortalityRetainedTreesYear1_5"); }
        }

        [Category("05. Mortality"), Description("Mortality per species of retained trees six to ten years after felling."), DisplayName("MortalityRetainedTreesYear6_10"), PropertyOrder(6), ObjectDefaultValues(typeof(DeadWoodSpeciesCollectionSettings), 0d)]
        public DeadWoodSpeciesCollectionSettings MortalityRetainedTreesYear6_10
        {
            get { return _mortalityRetainedTreesYear6_10; }
            set { ChangeProperty(ref _mortalityRetainedTreesYear6_10, value, "MortalityRetainedTreesYear6_10"); }
        }

        [Category("05. Mortality"), Description("Add mortality in stands that have passed the final felling age."), DisplayName("AdditionalMortality"), PropertyOrder(7), DefaultValue(false)]
        public bool AdditionalMortality
        {
            get { return _additionalMortality; }
            set { ChangeProperty(ref _additionalMortality, value, "AdditionalMortality"); }
        }

        [Category("05. Mortality"), Description("Additional mortality the first five years final felling is applicable."), DisplayName("AdditionalMortalityYear1_5"), PropertyOrder(8), DefaultValue(0.0)]
        public double AdditionalMortalityYear1_5
        {
            get { return _additionalMortalityYear1_5; }
            set { ChangeProperty(ref _additionalMortalityYear1_5, value, "AdditionalMortalityYear1_5"); }
        }

        [Category("05. Mortality"), Description("Additional mortality later years final felling is applicable."), DisplayName("AdditionalMortalityYear6_10"), PropertyOrder(9), DefaultValue(0.0)]
        public double AdditionalMortalityYear6_10
        {
            get { return _additionalMortalityYear6_10; }
            set { ChangeProperty(ref _additionalMortalityYear6_10, value, "AdditionalMortalityYear6_10"); }
        }

        /// <summary>
        /// A factor, so the default of 1.0 leaves the minimum final felling age as it is.
        /// </summary>
        [Category("05. Mortality"), Description("Factor on the minimum final felling age from which final felling counts as applicable."), DisplayName("AdditionalMortalityFFApplicableFactor"), PropertyOrder(10), DefaultValue(1.0)]
        public double AdditionalMortalityFFApplicableFactor
        {
            get { return _additionalMortalityFFApplicableFactor; }
            set { ChangeProperty(ref _additionalMortalityFFApplicableFactor, value, "AdditionalMortalityFFApplicableFactor"); }
        }

        [Category("05. Mortality"), Description("Adjust the mortality in set-asides after a felling nearby."), DisplayName("AdjustMortalityInSetAsides"), PropertyOrder(11), DefaultValue(false)]
        public bool AdjustMortalityInSetAsides
        {
            get { return _adjustMortalityInSetAsides; }
            set { ChangeProperty(ref _adjustMortalityInSetAsides, value, "AdjustMortalityInSetAsides"); }
        }

        /// <summary>
        /// An enum read together with the two partial set-aside values below; none of them is used
        /// by any method in this class.
        /// </summary>
        [Category("05. Mortality"), Description("How the set-aside mortality is given."), DisplayName("SetAsidesMortalityFunction"), PropertyOrder(12), DefaultValue(SetAsideMortalityFunction.FixedMortality)]
        public SetAsideMortalityFunction SetAsidesMortalityFunction
        {
            get { return _setAsidesMortalityFunction; }
            set { ChangeProperty(ref _setAsidesMortalityFunction, value, "SetAsidesMortalityFunction"); }
        }

        [Category("05. Mortality"), Description("Mortality in partial set-asides the first five years after felling."), DisplayName("MortalityInPartialSetAsides1_5"), PropertyOrder(13), DefaultValue(0.0)]
        public double MortalityInPartialSetAsides1_5
        {
            get { return _mortalityInPartialSetAsides1_5; }
            set { ChangeProperty(ref _mortalityInPartialSetAsides1_5, value, "MortalityInPartialSetAsides1_5"); }
        }

        [Category("05. Mortality"), Description("Mortality in partial set-asides six to ten years after felling."), DisplayName("MortalityInPartialSetAsides6_10"), PropertyOrder(14), DefaultValue(0.0)]
        public double MortalityInPartialSetAsides6_10
        {
            get { return _mortalityInPartialSetAsides6_10; }
            set { ChangeProperty(ref _mortalityInPartialSetAsides6_10, value, "MortalityInPartialSetAsides6_10"); }
        }

        [Category("06. Young Stand"), Description("Mean height (m) of the saplings from which a sapling plot becomes a tree plot."), DisplayName("HeightThresholdSaplingToTreePlot"), PropertyOrder(1), DefaultValue(2.0)]
        public double HeightThresholdSaplingToTreePlot
        {
            get { return _heightThresholdSaplingToTreePlot; }
            set { ChangeProperty(ref _heightThresholdSaplingToTreePlot, value, "HeightThresholdSaplingToTreePlot"); }
        }

        [Category("06. Young Stand"), Description("Model for the diameter of saplings."), DisplayName("SaplingDiameterModel"), PropertyOrder(2), DefaultValue("Fahlvik Nyström"), TypeConverter(typeof(PluginTypeConverter<ISaplingDiameter>))]
        public string SaplingDiameterModel
        {
            get { return _saplingDiameterModel; }
            set { ChangeProperty(ref _saplingDiameterModel, value, "SaplingDiameterModel"); }
        }

        /// <summary>
        /// Enum settings such as this one and IngrowthModel choose a model type without a plugin
        /// lookup, so this class has no Construct method for them.
        /// </summary>
        [Category("06. Young Stand"), Description("Model for the height growth of saplings."), DisplayName("SaplingHeightGrowthModel"), PropertyOrder(3), DefaultValue(SaplingHeightGrowthModelType.NystromSingleTree)]
        public SaplingHeightGrowthModelType SaplingHeightGrowthModel
        {
            get { return _saplingHeightGrowthModel; }
            set { ChangeProperty(ref _saplingHeightGrowthModel, value, "SaplingHeightGrowthModel"); }
        }

        [Category("07. Ingrowth"), Description("Model for new trees growing into the tree list."), DisplayName("IngrowthModel"), PropertyOrder(1), DefaultValue(IngrowthModelType.None)]
        public IngrowthModelType IngrowthModel
        {
            get { return _ingrowthModel; }
            set { ChangeProperty(ref _ingrowthModel, value, "IngrowthModel"); }
        }

        /// <summary>
        /// Public, unlike the seven Construct methods below, which are internal to this assembly.
        /// </summary>
        public IAgeToBreastHeight ConstructAgeToBreastHeightModel(IControlCategory controlCategory)
        {
            // nameof yields "AgeToBreastHeightModelName", which construct puts in its error
            // message next to the unresolved name.
            return construct<IAgeToBreastHeight>(AgeToBreastHeightModelName, nameof(AgeToBreastHeightModelName), controlCategory);
        }

        public IMortalitySingleTreeModel ConstructMortalitySingleTreeModel(IControlCategory controlCategory)
        {
            return construct<IMortalitySingleTreeModel>(MortalitySingleTreeModel, nameof(MortalitySingleTreeModel), controlCategory);
        }

        /// <summary>
        /// Each internal method below reads its property when called, so a name changed after a
        /// model was built affects only later calls.
        /// </summary>
        internal ITreeGrowth ConstructTreeGrowthModel(IControlCategory controlCategory) => construct<ITreeGrowth>(TreeGrowthModel, nameof(TreeGrowthModel), controlCategory);

        internal IStandGrowth ConstructStandGrowthModel(IControlCategory controlCategory) => construct<IStandGrowth>(StandGrowthModel, nameof(StandGrowthModel), controlCategory);

        internal ITreeHeight ConstructInitialHeightModel(IControlCategory controlCategory) => construct<ITreeHeight>(InitialHeightModel, nameof(InitialHeightModel), controlCategory);

        /// <summary>
        /// Same plugin type as ConstructInitialHeightModel but a different property, so the two
        /// height roles can use different models.
        /// </summary>
        internal ITreeHeight ConstructGrowthHeightModel(IControlCategory controlCategory) => construct<ITreeHeight>(GrowthHeightModel, nameof(GrowthHeightModel), controlCategory);

        internal ITreeAge ConstructTreeAgeModel(IControlCategory controlCategory) => construct<ITreeAge>(TreeAgeModel, nameof(TreeAgeModel), controlCategory);

        internal TreeVolumeBase ConstructVolumeModel(IControlCategory controlCategory) => construct<TreeVolumeBase>(VolumeModel, nameof(VolumeModel), controlCategory);

        internal ISaplingDiameter ConstructSaplingDiameterModel(IControlCategory controlCategory) => construct<ISaplingDiameter>(SaplingDiameterModel, nameof(SaplingDiameterModel), controlCategory);

        /// <summary>
        /// Finds the plugin by name, then builds an instance of that plugin's concrete type from
        /// candidate argument lists tried in order. With a control category the order is (table,
        /// category), (category), (table), (); without one it is (table), (). A plugin whose only
        /// constructor takes the table therefore gets the third list in the first case and the
        /// first list in the second. A plugin whose only constructor takes the category can be
        /// built only when a category is given.
        /// </summary>
        private T construct<T>(string name, string propertyName, IControlCategory controlCategory) where T : class, IPlugin
        {
            // The object returned here is used only for its runtime type; the result comes from
            // ConstructPluginInstance, not from this lookup.
            var plugin = BaseLayer.PluginHandling.PluginLoader.GetPlugin<T>(name);
            if (plugin == null)
            {
                // Example message for a missing volume model: "The model 'X' of 'VolumeModel' in
                // the production model control table is not available.", with X the stored name.
                throw new HeurekaConfigurationErrorException(string.Format("The model '{0}' of '{1}' in the production model control table is not available.", name, propertyName));
            }
            // The fullest constructor first: ConstructInstance takes the first that fits, and a model
            // built without its control table reads none of its settings.
            var parameters = controlCategory == null
                ? new[] { new object[] { this }, new object[0] }
                : new[] { new object[] { this, controlCategory }, new object[] { controlCategory }, new object[] { this }, new object[0] };
            // propertyName goes along with the candidate lists so ConstructPluginInstance knows
            // which setting it is building.
            return ConstructPluginInstance<T>(plugin.GetType(), parameters, propertyName);
        }

        /// <summary>
        /// Override of the base table's version query; it returns a constant that does not depend
        /// on any property value.
        /// </summary>
        public override int GetLatestVersion()
        {
            return 1;
        }

        public ProductionModelControlTable Clone()
        {
            // MemberwiseClone copies every field. Strings can't be changed in place, and the
            // enums, bools and doubles are copied by value, so only the three settings objects
            // need copies of their own.
            var clone = (ProductionModelControlTable)MemberwiseClone();
            // Runs on the clone only, before its fields are replaced, so the original keeps its
            // handlers.
            clone.ClearEventHandlers();
            // Each of the three lines calls Clone on the original's current instance, so none of
            // them may be null at this point.
            clone._adjustmentFactors = _adjustmentFactors.Clone();
            clone._mortalityRetainedTreesYear1_5 = _mortalityRetainedTreesYear1_5.Clone();
            clone._mortalityRetainedTreesYear6_10 = _mortalityRetainedTreesYear6_10.Clone();
            return clone;
        }

        /// <summary>
        /// The explicit ICloneable form returns the typed Clone, so both paths give the same copy
        /// with its own settings objects.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
