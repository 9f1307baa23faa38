/*
 * Holds the regeneration, cleaning, fertilization, thinning, selection felling and thinning guide
 * settings of the treatment model control table as public properties, each backed by a private
 * field. Every getter returns its field. Every setter hands the field by reference, the new value
 * and the property's own name to ChangeProperty. The attributes set how a property grid shows each
 * setting: Category and PropertyOrder group and order them, DisplayName and Description label
 * them, DefaultValue or ObjectDefaultValues give defaults, and TypeConverter, Unit or Editor shape
 * editing. Four setters check a range first and throw ArgumentOutOfRangeException before
 * ChangeProperty runs, so a rejected value leaves the stored field unchanged.
 */
using System;
using System.ComponentModel;

using System.Configuration;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;


namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
	#region TreatmentModelControlTable
    
	/// <summary>
	/// Class holding the TreatmentModelControlTable information
	/// </summary>
    public partial class TreatmentModelControlTable : ControlTable, ICloneable
    {
        #region Public Properties

        /// <summary>
        /// [no, default 70], Number of seed trees per ha used in final felling for natural regeneration.
        /// </summary>
        [Category("02. Regeneration"), Description("No of seed trees (trees/ha)"),
        DefaultValue(70), Browsable(false)]
        public int NumberOfSeedTrees
        {
            // Browsable(false) keeps this setting out of the property grid, so it can only be
            // changed from code; the default stays 70 trees per ha.
            get { return _numberOfSeedTrees; }
            // The string passed to ChangeProperty is the property's own name, as in every setter
            // here; if a property is renamed, its string must be changed with it.
            set { ChangeProperty(ref _numberOfSeedTrees, value,  "NumberOfSeedTrees"); }
        }

        /// <summary>
        /// Simulate cleaning behaviour. Heureka: simulate tree removal randomly using heuristic depending on size and species. Pre defined: Randomly remove a set of trees defined by pecentiles of mean height (MinSize) and tree species mix.
        /// </summary>
        [Category("03. Cleaning"), Description("Model for simulating tree removal in cleanings."), DefaultValue(CleaningModelType.HeurekaCleaning),        
        DisplayName("Cleaning Model"), PropertyOrder(10)]
        
        public CleaningModelType CleaningModelType
        {
            // Defaults to HeurekaCleaning through DefaultValue, which accepts the enum constant
            // directly.
            get { return _cleaningModelType; }
            set { ChangeProperty( ref _cleaningModelType, value, "CleaningModelType"); }
        }
              
        /// <summary>
        /// Object-valued settings take their default from ObjectDefaultValues rather than
        /// DefaultValue, because attribute arguments can only be constants, typeof expressions or
        /// arrays, not object instances.
        /// </summary>
        [Category("03. Cleaning"), Description("Settings for how cleanings are performed, with respect to species and size selection."),
        DisplayName("Cleaning Configuration"), PropertyOrder(11),
        TypeConverter(typeof(OpenDialogTypeConverter)),     
        ObjectDefaultValues(typeof(HeurekaCleaningConfigurationDictionary))]        
        public HeurekaCleaningConfigurationDictionary HeurekaCleaningConfiguration
        {
            get { return _heurekaCleaningConfiguration; }
            set  { ChangeProperty( ref _heurekaCleaningConfiguration, value,  "HeurekaCleaningConfiguration");}
        }      

        /// <summary>
        /// Defaults to true; when false, the cleaning model is applied non-deterministically
        /// instead.
        /// </summary>
        [Category("03. Cleaning"), Description("True if deteministic application of cleaning model, otherwise false."),
        DefaultValue(true), DisplayName("Deterministic Application"), PropertyOrder(20)]
        public bool DeterministicCleaning
        {
            get { return _deterministicCleaning; }
            set { ChangeProperty( ref _deterministicCleaning, value, "DeterministicCleaning"); }
        }

        /// <summary>
        /// [m, default 2 - 6], range where cleaning can be applied, in terms of arithmetic mean height of reproduction.
        /// </summary>     
        
        [Category("03. Cleaning"), Description("Height range within which cleaning can be applied (arithmetic mean height of saplings), m"), 
        ObjectDefaultValues(typeof(MinMax), 2.0, 6.0),
        DisplayName("Height Range"), PropertyOrder(30),
        TypeConverter(typeof(UnitTypeConverter)), Unit("m")]
        public MinMax MeanHeightCleaning
        {
            // The default range is 2.0 to 6.0 m, given as MinMax constructor-style arguments in
            // ObjectDefaultValues; for example, saplings with a 4 m mean height fall inside it and
            // saplings at 7 m do not.
            get { return _meanHeightCleaning; }
            set { ChangeProperty( ref _meanHeightCleaning,value, "MeanHeightCleaning"); }
        }
        
        /// <summary>
        /// [N/ha, default 500], min amount of stems removed per ha.
        /// </summary>
        [Category("03. Cleaning"), Description("Minimum number of stems (per ha) that should be removed. Cleaning is cancelled if stem density is so low that less stems will be removed."),
        DefaultValue(500.0), DisplayName("Min Stems Cleaned"), PropertyOrder(40),
        TypeConverter(typeof(UnitTypeConverter)), Unit("stems/ha")]
        public double MinStemsCleaned
        {
             // Default 500 stems/ha; by the description, if a cleaning would take a stand from
             // 2900 to 2520 stems/ha, only 380 stems are removed, which is below 500, so that
             // cleaning is cancelled.
             get { return _minStemsCleaned; }
             set { ChangeProperty( ref _minStemsCleaned, value, "MinStemsCleaned" ); }
        }

        /// <summary>
        /// The description's formula Alfa + Beta * siteIndex gives, for example, 600 + 80 * 24 =
        /// 2520 stems/ha for Alfa 600, Beta 80 and a site index of 24 m.
        /// </summary>
        [Category("03. Cleaning"), 
        ObjectDefaultValues(typeof(CleaningSettings), 600d, 80d, 1700, 2800),
        DisplayName("Stem density target, pine stand"), 
        Description("Recommended stems after cleaning for pine or contorta-dominated stand. (Alfa + Beta * siteIndex (SIS,m)"),
        PropertyOrder(50), TypeConverter(typeof(UnitTypeConverter))]
        public CleaningSettings CleaningPine
        {
           get { return _cleaningPine; }
           set {ChangeProperty( ref _cleaningPine, value,"CleaningPine");}
        }

        /// <summary>
        /// The same formula with Alfa 2000 and Beta 20 gives 2000 + 20 * 24 = 2480 stems/ha at a
        /// site index of 24 m, so it varies less with site index than the pine target.
        /// </summary>
        [Category("03. Cleaning"), 
        ObjectDefaultValues(typeof(CleaningSettings), 2000d, 20d, 2200, 2800),
        DisplayName("Stem density target, spruce stand"), 
        Description("Recommended stems after cleaning for spruce-dominated stand. (Alfa + Beta * siteIndex (SIS,m)"),
        PropertyOrder(60), TypeConverter(typeof(UnitTypeConverter))]
        public CleaningSettings CleaningSpruce
        {
           get { return _cleaningSpruce; }
           set { ChangeProperty( ref _cleaningSpruce, value, "CleaningSpruce");}
        }

        /// <summary>
        /// With Alfa 1200 and Beta 25, a site index of 24 m gives 1200 + 25 * 24 = 1800 stems/ha
        /// after cleaning.
        /// </summary>
        [Category("03. Cleaning"),
        ObjectDefaultValues(typeof(CleaningSettings), 1200d, 25d, 2200, 2800),
        DisplayName("Stem density target, deciduous stand"), 
        Description("Recommended stems after cleaning for deciduous-dominated stand. (Alfa + Beta * siteIndex (SIS,m)"),
        PropertyOrder(70), TypeConverter(typeof(UnitTypeConverter))]
        public CleaningSettings CleaningDeciduous
        {
           get { return _cleaningDeciduous; }
           set { ChangeProperty( ref _cleaningDeciduous, value, "CleaningDeciduous");}
        }
        
        #region Fertilization
      
        /// <summary>
        /// Defaults to AN; the enum chooses the substance, and FertilizerAmount gives the dose in
        /// kg/ha.
        /// </summary>
        [Category("06. Fertilization"), Description("Kind of fertilizer. AN (ammonium nitrate) or UREA"),
        DefaultValue(FertilizerSubstance.AN), DisplayName("Fertilizer Substance"), PropertyOrder(10)]
        public FertilizerSubstance FertilizerSubstance
        {
            get { return _fertilizerSubstance; }
            set { ChangeProperty(ref _fertilizerSubstance, value, "FertilizerSubstance"); }
        }
          
        /// <summary>
        /// The dose is in kg/ha and defaults to 150.
        /// </summary>
        [Category("06. Fertilization"), Description("Amount of fertilizer used when fertilizing, kg/ha"),
        DefaultValue(150d), DisplayName("Fertilization Amount"), PropertyOrder(20),         
         TypeConverter(typeof(UnitTypeConverter)), Unit("kg/ha")]
        public double FertilizerAmount
        {
            get { return _fertilizerAmount; }
            set { ChangeProperty(ref _fertilizerAmount, value, "FertilizerAmount"); }
        }
        /// <summary>
        /// The backing field is _fertilizationSiteIndex even though the property is named
        /// SiteIndex; the default range is 14 to 32 m, so a stand at 12 m lies outside it.
        /// </summary>
        [Category("06. Fertilization"), 
        ObjectDefaultValues(typeof(MinMax), 14.0, 32.0),      
        Description("Min and max Site Index for fertilization"),
        DisplayName("Site Index Range"), PropertyOrder(30),   
         TypeConverter(typeof(UnitTypeConverter)), Unit("m")]
        public MinMax SiteIndex
        {
            get { return _fertilizationSiteIndex; }
            set { ChangeProperty(ref _fertilizationSiteIndex, value, "SiteIndex"); }
        }

        /// <summary>
        /// Defaults are declared twice: ObjectDefaultValues lists four moisture classes, all true,
        /// and one SoilMoistBoolDefaultValueAttribute per class covers those four plus Wet set to
        /// false; a change to a default must be made in both places. NonVisibleUITypeEditor is set
        /// as the editor.
        /// </summary>
        [Category("06. Fertilization"),
         DisplayName("Soil Moisture Classes"),
         Description("Soil moisture classes where fertilization can be applied."),
         PropertyOrder(31),
         ObjectDefaultValues(typeof(SoilMoistBoolCollection), new SoilMoistureType[] { SoilMoistureType.Moist, SoilMoistureType.MesicMoist, SoilMoistureType.Mesic, SoilMoistureType.Dry }, new bool[] { true, true, true, true }),
         SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.Moist, true),
         SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.MesicMoist, true),
         SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.Mesic, true),
         SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.Dry, true),
         SoilMoistBoolCollection.SoilMoistBoolDefaultValueAttribute(SoilMoistureType.Wet, false),
         Editor(typeof(NonVisibleUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
       
        
        public SoilMoistBoolCollection FertilizerSoilMoistCodes
        {
            get { return _fertilizationSoilMoistCodes; }
            set { ChangeProperty(ref _fertilizationSoilMoistCodes, value, "FertilizerSoilMoistCodes"); }
        }

        /// <summary>
        /// The value is a fraction shown with unit %; the default 0.5 means half of the plots must
        /// be fertilizable.
        /// </summary>
        [Category("06. Fertilization"), Description("Min proportion of plots that can be fertilized to apply fertilization."),
        TypeConverter(typeof(UnitTypeConverter)), Unit("%"),
        DefaultValue(0.5),
        DisplayName("Min Prop. Fertilizable Plots"), PropertyOrder(35)]
        public double MinPropFertilizablePlots
        {
            get { return _minPropFertilizablePlots; }
            set { 
                    // Accepts 0.0 to 1.0 inclusive: 0.5 passes, while 1.2 or -0.1 throws before
                    // the field is touched.
                    if (value < 0.0 || value > 1.0) throw new ArgumentOutOfRangeException("Max thinning must be between 0 and 100 %");
                        ChangeProperty(ref _minPropFertilizablePlots, value, "MinPropFertilizablePlots"); 
                }
        }

        /// <summary>
        /// The value is a fraction of basal area; with the default 0.7, a stand that is 65 %
        /// conifer by basal area falls short.
        /// </summary>
        [Category("06. Fertilization"), Description("Min conifer proportion (% of basal area) required to apply fertilization"),
        DefaultValue(0.7),
        TypeConverter(typeof(UnitTypeConverter)), Unit("%"),
        DisplayName("Min Conifer Proportion"), PropertyOrder(40)]
        public double MinConiferProportion
        {
            get { return _minConiferProportion; }
            set {  ChangeProperty(ref _minConiferProportion, value, "MinConiferProportion"); }
        }

        /// <summary>
        /// Defaults to false, so contorta counts toward the conifer proportion only when this is
        /// switched on.
        /// </summary>
        [Category("06. Fertilization"), Description("Set to true to include contorta in conifer proportion"),
        DefaultValue(false),
        DisplayName("Include Contorta"), PropertyOrder(41)]
        public bool IncludeContortaInConiferProportion
        {
            get { return _includeContortaInConiferProportion; }
            set {  ChangeProperty(ref _includeContortaInConiferProportion, value, "IncludeContortaInConiferProportion"); }
        }

        /// <summary>
        /// Fertilization requires a mean height of at least this value, default 7 m.
        /// </summary>
        [Category("06. Fertilization"), Description("Minimum mean height to allow fertilization (m)"),
        DefaultValue(7d),
        DisplayName("Min Height"), PropertyOrder(50),
        TypeConverter(typeof(UnitTypeConverter)), Unit("m")]
        public double MeanHeightLimitFertilization
        {
            get { return _meanHeightLimitFertilization; }
            set {  ChangeProperty(ref _meanHeightLimitFertilization, value, "MeanHeightLimitFertilization"); }
        }

        /// <summary>
        /// Annual growth must stay below this limit, default 12 m3sk/ha, for fertilizer to be
        /// applied.
        /// </summary>
        [Category("06. Fertilization"), Description("Maximum annual growth. Annual growth must be less than this to apply fertilizer. Only used in RegVis. (m3sk/ha)"),
        DefaultValue(12d),
        DisplayName("Max Annual Growth"), PropertyOrder(60),
        TypeConverter(typeof(UnitTypeConverter)), Unit("m3sk/ha")]
        public double MaxAnnualGrowth
        {
            get { return _maxAnnualGrowth; }
            set {  ChangeProperty(ref _maxAnnualGrowth, value, "MaxAnnualGrowth"); }
        }
        #endregion
                                
        #region ThinningConfiguration

        /// <summary>
        /// Defaults to true, which spreads the thinning grade over plots in proportion to basal
        /// area; false applies the same intensity to every plot.
        /// </summary>
        [Category("04. Thinning or Selection Felling"), Description("True: Thinning grade is distributed over PredictionUnits (plots) proportionally to basal area. False: Same thinning intensity on all plots"),
        DefaultValue(true),
        DisplayName("Vary Thinning Grade"),
        PropertyOrder(10)]
        public bool VaryThinningIntensity
        {
            get { return _varyThinningIntensity; }
            set { ChangeProperty(ref _varyThinningIntensity, value, "VaryThinningIntensity"); }
        }

        /// <summary>
        /// Defaults to StandLevel; PlotLevel instead judges each plot against the thinning guide on
        /// its own.
        /// </summary>
        [Category("04. Thinning or Selection Felling"), 
            Description("StandLevel: Basal area (or stem density depending on thinning guide) for whole stand is used as criteria. PlotLevel: Thinning guide is evaluated for each plot, and plots with basal area below thinning guide are ignored."),
        DefaultValue(ThinningDecisionType.StandLevel),
        DisplayName("Thinning Decision Level"), PropertyOrder(15)]
        public ThinningDecisionType ThinningDecisionLevel
        {
            get { return _thinningDecisionLevel; }
            set { ChangeProperty(ref _thinningDecisionLevel, value, "ThinningDecisionLevel"); }
        }

        /// <summary>
        /// The value is a fraction with the default 0.5; at PlotLevel decisions this is the share
        /// of plots the guide must mark as thinnable.
        /// </summary>
        [Category("04. Thinning or Selection Felling"), Description("Min proportion of plots that should be thinned according to guide in order to apply thinning or selection felling."),
        TypeConverter(typeof(UnitTypeConverter)), Unit("%"),
        DefaultValue(0.5),
        DisplayName("Min Prop. Thinnable Plots"), PropertyOrder(20)]
        public double MinPropThinnablePlots
        {
            get { return _minPropThinnablePlots; }
            set { 
                    // Uses the same inclusive 0.0 to 1.0 check as MinPropFertilizablePlots, so 0.0
                    // and 1.0 are both accepted.
                    if (value < 0.0 || value > 1.0) throw new ArgumentOutOfRangeException("Max thinning must be between 0 and 100 %");
                        ChangeProperty(ref _minPropThinnablePlots, value, "MinPropThinnablePlots"); 
                }
        }

        /// <summary>
        /// The default diameter is 7.0 cm; trees below it are not thinned.
        /// </summary>
        [Category("04.1 Thinning"), Description("Minimum diameter of thinned trees (cm)"),
        DefaultValue(7.0),
        PropertyOrder(30), DisplayName("Min Diameter Thinning"),
        OldDefaultValue(4.0, 0), OldDefaultValue(8.0, 3),
        TypeConverter(typeof(UnitTypeConverter)), Unit("cm")]
        public double MinDiameterThinning
        {
            get { return _minDiameterThinning; }
            set { ChangeProperty(ref _minDiameterThinning, value, "MinDiameterThinning"); }
        }

        /// <summary>
        /// Selection felling has its own minimum diameter, default 8.0 cm, separate from thinning.
        /// </summary>
        [Category("04.2 Selection Felling"), Description("Minimum diameter of cut trees in selection fellings (cm)"),
        DefaultValue(8.0),
        PropertyOrder(30), DisplayName("Min Diameter Selection Felling"),
        TypeConverter(typeof(UnitTypeConverter)), Unit("cm")]
        public double MinDiameterSelectionFelling
        {
            get { return _minDiameterSelectionFelling; }
            set { ChangeProperty(ref _minDiameterSelectionFelling, value, "MinDiameterSelectionFelling"); }
        }

        /// <summary>
        /// By the description's formula, thinning 6 of 30 m2/ha is 0.2; with a strip road reduction
        /// of 0.1 this becomes 0.2 / 0.9 ≈ 0.22, which meets the default minimum of 0.2.
        /// </summary>
        [Category("04. Thinning or Selection Felling"), Description("Minimum thinning grade required (% of basal area), between striproads. (Basal area thinned/Basal area before / (1 - stripRoadReduction) Also applies to selection felling, but then refers to % of volume instead of basal area." + 
              "Result variable Thinning Grade ignores stip road proportion (Basal area thinned/Basal area before)"+
              "and can be larger if Harvest Strip Roads = true."+
              "Strip road reduction takes into account spacing (reduction is less in stands with few stems), strip road width, and distance between strip roads."),
        DefaultValue(0.2),
        TypeConverter(typeof(UnitTypeConverter)), Unit("%"),
        DisplayName("Min Thinning Grade"), PropertyOrder(40)]
        public double MinThinningIntensity
        {
            get { return _minThinningIntensity; }
            set { 
                    // The lower bound is 0.01 rather than 0.0, so a grade of zero is refused;
                    // values from 0.01 to 1.0 inclusive pass.
                    if ((value < 0.01)||(value > 1.0)) throw new ArgumentOutOfRangeException("Min thinning must be between 1 and 100 %");
                    ChangeProperty(ref _minThinningIntensity, value, "MinThinningIntensity"); 
                }
        }

        /// <summary>
        /// Defaults to 0.4 of basal area, or of volume in selection felling.
        /// </summary>
        [Category("04. Thinning or Selection Felling"), Description("Maximum thinning grade required (% of basal area). Also applies to selection felling, but then refers to % of volume instead of basal area."),
        DefaultValue(0.4),
        TypeConverter(typeof(UnitTypeConverter)), Unit("%"),
        DisplayName("Max Thinning Grade"), PropertyOrder(50)]
        public double MaxThinningIntensity
        {
            get { return _maxThinningIntensity; }
            set {
                    // The range check matches MinThinningIntensity: values below 0.01 or above 1.0
                    // throw.
                    if ((value < 0.01) || (value > 1.0)) throw new ArgumentOutOfRangeException("Max thinning must be between 1 and 100 %");
                        ChangeProperty(ref _maxThinningIntensity, value, "MaxThinningIntensity"); 
                }
        }

        /// <summary>
        /// Defaults to StripRoad; by its description this choice affects only the cost calculation.
        /// </summary>
        [Category("04. Thinning or Selection Felling"), Description("Thinning system used, only affects cost calculation."), 
        DefaultValue(ThinningSystem.StripRoad),
        DisplayName("Thinning System"), PropertyOrder(60)]
        public ThinningSystem ThinningType
        {
            get { return _thinningType; }
            set { ChangeProperty(ref _thinningType, value, "ThinningType"); }
        }

        /// <summary>
        /// Defaults to false. The description's spacing example follows from 10000 m2 / 625 trees =
        /// 16 m2 per tree, giving about 4 m between trees, which matches the default effective
        /// width of 4 m.
        /// </summary>
        [Category("04. Thinning or Selection Felling"),
        Description("True: True: Striproads are cut if the stand is thinned (or selection harvested) for the first time. This parameter affects to what extent trees can be selected in first thinnings. If set to true, a large portion of the thinned trees will consist trees in the strip road, which means that the possibility to select what trees are thinned is limited to the zone between the strip roads. A problem with this function is that it requires information of the thinning history for each stand (i.e. thinning before the inventory). Therefore, the parameter is by default set to False. " +
        "To avoid giving this parameter undue emphasis on the results, the strip road proportion is reduced when the spacing between trees is large enough. For example, with a stem density of 625 trees per ha, the average spacing between two trees is 4 m. If Effective Strip Road Width is set to 4 m and the spacing if 4 m between trees, no new strip roads will be created and the selection of thinned trees not affected."),
        DefaultValue(false),
        DisplayName("Harvest Striproads"), PropertyOrder(70)]
        public bool HarvestStriproads
        {
            get { return _harvestStriproads; }
            set { ChangeProperty(ref _harvestStriproads, value, "HarvestStriproads"); }
        }

        /// <summary>
        /// The value is already the effective width, so the reduction for navigating around trees
        /// is included in it; the default is 4.0 m.
        /// </summary>
        [Category("04. Thinning or Selection Felling"), Description("Effective width of strip roads (m). Actual strip road width * reduction factor due to possibility navigate around trees. For example 4 * 0.75 = 3 m."),
        DefaultValue(4.0),
        DisplayName("Effective Strip Road Width"), PropertyOrder(80),
        TypeConverter(typeof(UnitTypeConverter)), Unit("m")]
        public double StripRoadWidth
        {
            get { return _stripRoadWidth; }
            set { ChangeProperty(ref _stripRoadWidth, value, "StripRoadWidth"); }
        }

        /// <summary>
        /// The distance is measured between strip road centres, default 22 m, and is used together
        /// with StripRoadWidth in the strip road reduction.
        /// </summary>
        [Category("04. Thinning or Selection Felling"), Description("Distance between strip road midths (m)"),
        DefaultValue(22.0),
        DisplayName("Distance Between Strip Roads"), PropertyOrder(90),
        TypeConverter(typeof(UnitTypeConverter)), Unit("m")]
        public double DistanceBetweenStripRoads
        {
            get { return _distanceBetweenStripRoads; }
            set { ChangeProperty(ref _distanceBetweenStripRoads, value, "DistanceBetweenStripRoads"); }
        }


        /// <summary>
        /// PropertyOrder(4) puts this entry ahead of every other thinning setting in its category;
        /// the backing field is _thinningConfiguration.
        /// </summary>
        [Category("04. Thinning or Selection Felling"),       
        DisplayName("Thinning Configuration"), PropertyOrder(4),
        ObjectDefaultValues(typeof(ThinningConfigurationManager)),
        TypeConverter(typeof(OpenDialogTypeConverter))]
        public ThinningConfigurationManager ThinningConfigurationManager
        {
            get { return _thinningConfiguration; }
            set { ChangeProperty(ref _thinningConfiguration, value, "ThinningConfigurationManager"); }
        }
        #endregion

        #region Guide Config
        /// <summary>
        /// Defaults to SKS, which matches the SKS coefficients property that follows.
        /// </summary>
        [Category("04.1 Thinning"), Description("Thinning guide to use."), DefaultValue(ThinningGuideType.SKS),
        DisplayName("Thinning Guide"), PropertyOrder(10)]
        public ThinningGuideType ThinningGuideType
        {
            get { return _thinningGuideType; }
            set { ChangeProperty(ref _thinningGuideType, value, "ThinningGuideType"); }
        }
               
        /// <summary>
        /// Uses the dedicated SKSThinningGuideSettingsEditor as its UITypeEditor; the backing field
        /// is _basalAreaCalculatorSettingsSKS.
        /// </summary>
        [Category("04.1 Thinning"), Description("SKS thinning guide function coefficients (parameters based on SKS 1984 thinning guides"),
         DisplayName("Thinning Guide SKS Settings"), PropertyOrder(19),
         ObjectDefaultValues(typeof(SKSThinningGuideSettings)),
         TypeConverter(typeof(OpenDialogTypeConverter)),
         Editor(typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.Design.SKSThinningGuideSettingsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SKSThinningGuideSettings ThinningGuideCoefficientsSKS
        {
            get { return _basalAreaCalculatorSettingsSKS; }
            set { ChangeProperty(ref _basalAreaCalculatorSettingsSKS, value, "ThinningGuideCoefficientsSKS");
            }
        }
        #endregion

        #endregion
    }
	#endregion
}
