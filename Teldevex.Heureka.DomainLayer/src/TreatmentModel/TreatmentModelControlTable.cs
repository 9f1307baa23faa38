/*
 * Holds the treatment model's user-editable settings for a property grid, and decides which of
 * them to show from the table's own state, the active project and whether the regional application
 * is running. Every property setter passes its value to ChangeProperty with the property's own
 * name, and the hide logic refers to properties by those same strings. Fraction-valued settings
 * reject values outside 0 to 1 before anything is stored. Clone builds an independent copy by
 * shallow-copying and then replacing each nested settings object with its own clone.
 * OnDeserialized maps a retired cleaning model value onto its current one after loading. A nested
 * forest-fuel utilization type holds residual-extraction fractions and reads them back from
 * serialized data, accepting older data that lacks dead-branch values.
 */
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
  using System.ComponentModel;
  using System.Drawing.Design;
  using Teldevex.Heureka.DomainLayer.ProjectHandling;
  using Teldevex.Heureka.BaseLayer.CommandHandling;
  using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
  using Teldevex.Heureka.BaseLayer.SerializationManagement;
  using Teldevex.Heureka.BaseLayer.ComponentModel;
  using Teldevex.Heureka.BaseLayer.Services;
  using Teldevex.Heureka.BaseLayer.Utilities;
  using Teldevex.Heureka.DomainLayer.ProductionModel;
  using System.Runtime.Serialization;
  using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

  /// <summary>
  /// Treatment model control table
  /// </summary>
  public partial class TreatmentModelControlTable : ControlTable, ICloneable
  {
    #region Thinning

    #region Thin Intensity Setting

    /// <summary>
    /// Number of high stumps to retain
    /// </summary>
    [Unit("trees/ha")]
    [DefaultValue(3.0d)]
    [Category("08.3 High Stumps when Thinning")]
    [Description("Number of high stumps to retain (trees/ha)")]
    [PropertyOrder(402)]
    [DisplayName("High Stumps/ha")]
    [TypeConverter(typeof(UnitTypeConverter))]
    public double HighStumpsCountThinning
    {
      // Returns the stored count; the DefaultValue of 3 only tells the property grid which value
      // counts as the default and does not initialise the field.
      get 
      {
        return _highStumpsCountThinning;
      }
      set 
      {
        // The name string must match the property name, because GetPropertyNamesToHide hides this
        // setting by the same string when high stumps are not retained during thinning.
        this.ChangeProperty(ref _highStumpsCountThinning, value, "HighStumpsCountThinning");
      }
    }

    /// <summary>
    /// Priority for high stumps
    /// </summary>
    [Category("08.3 High Stumps when Thinning")]
    [Description("Priority settings for trees to leave high stumps for")]
    [ObjectDefaultValues(typeof(HighStumpRetentionPriority), HighStumpRetentionPriority.DefaultHighStumpRetentionPriority.Thinning)]
    [TypeConverter(typeof(OpenDialogTypeConverter))]
    [PropertyOrder(403)]
    [DisplayName("High Stump Priority")]
    public HighStumpRetentionPriority HighStumpPriorityThinning
    {
      get 
      {
        return _highStumpRetentionPriorityThinning;
      }
      set
      {
        // Stores the reference it is given; a table made by Clone gets its own cast copy of this
        // priority object when one is set.
        ChangeProperty(ref _highStumpRetentionPriorityThinning, value, "HighStumpPriorityThinning");
      }
    }
    #endregion
    #endregion

    #region 08.4 Leave stems in forest after cutting

    /// <summary>
    /// If > 0, then this proportion of the cut stems should not be extracted from the stand, rather they should be left there as dead wood
    /// </summary>
    [Description("Proportion of cut stems to leave in forest as dead wood after a thinning treatment.")]
    [Category("08.4 Leave stems in forest after treatment")]
    [DefaultValue(0.0)]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("%")]
    [DisplayName("Leave After Thinning")]
    [PropertyOrder(100)]
    public double CutStemsToLeaveInForestAfterThinning
    {
      get
      {
        return _cutStemsToLeaveInForestAfterThinning;
      }
      set
      {
        // The value is a fraction even though the unit shown is %, so 0.25 leaves a quarter of cut
        // stems; 25 or -0.1 throws before the field changes, leaving the old value in place.
        if(value < 0.0 || value > 1.0)
        {
          throw new ArgumentOutOfRangeException("Leave after thinning must be between 0 and 100%");
        }
        ChangeProperty(ref _cutStemsToLeaveInForestAfterThinning, value, "CutStemsToLeaveInForestAfterThinning");
      }
    }
    /// <summary>
    /// If > 0, then this proportion of the cut stems should not be extracted from the stand, rather they should be left there as dead wood
    /// </summary>
    [Description("Proportion of cut stems to leave in forest as dead wood after a final felling treatment.")]
    [Category("08.4 Leave stems in forest after treatment")]
    [DefaultValue(0.0)]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("%")]
    [DisplayName("Leave After Final Felling")]
    [PropertyOrder(101)]
    public double CutStemsToLeaveInForestAfterFinalFelling
    {
      get
      {
        return _cutStemsToLeaveInForestAfterFinalFelling;
      }
      set
      {
        // Same 0 to 1 fraction rule as the thinning setting: 1.0 leaves every stem felled at final
        // felling as dead wood, and 1.5 is rejected.
        if (value < 0.0 || value > 1.0)
        {
          throw new ArgumentOutOfRangeException("Leave after final felling must be between 0 and 100%");
        }
        ChangeProperty(ref _cutStemsToLeaveInForestAfterFinalFelling, value, "CutStemsToLeaveInForestAfterFinalFelling");
      }
    }

    #endregion
    #region Cutting

    #region CheckerboardFelling

    /// <summary>
    /// Height threshold for conditions to start a subsequent felling in a checkerboard felling scheme
    /// </summary>
    [Unit("m")]
    [DefaultValue(2.5)]
    [Category("05.1 Checkerboard Felling")]
    [Description("Height threshold to await before felling is performed on the other half of the stand")]
    [DisplayName("Height Threshold (m)")]
    [PropertyOrder(502)]
    [TypeConverter(typeof(UnitTypeConverter))]
    public double CheckerboardFellingHeight
    {
      get
      {
        return _checkerboardFellingHeight;
      }
      set
      {
        // Stored as given, with no range check, unlike the percentage settings.
        ChangeProperty(ref _checkerboardFellingHeight, value, "CheckerboardFellingHeight");
      }
    }

    /// <summary>
    /// Number of 5-year periods maximally allowed to wait for conditions to start a subsequent felling in a checkerboard felling scheme
    /// </summary>
    [DefaultValue(5)]
    [Category("05.1 Checkerboard Felling")]
    [Description("Maximum number of 5-year periods to wait before felling treatment is performed on the other half of the stand")]
    [DisplayName("Max Periods to Wait")]
    [PropertyOrder(503)]
    [TypeConverter(typeof(UnitTypeConverter))]
    public int CheckerboardFellingMaxPeriods
    {
      get
      {
        return _checkerboardMaxPeriods;
      }
      set
      {
        // Counts 5-year periods, so the default of 5 allows at most 25 years of waiting before the
        // other half of the stand is felled; no bound is checked here.
        ChangeProperty(ref _checkerboardMaxPeriods, value, "CheckerboardFellingMaxPeriods");
      }
    }
    #endregion

    #endregion
    #region Regeneration of Empty Plots

    /// <summary>
    /// True if rules should be broken on empty plots, to restore an acceptable degree of productivity
    /// </summary>
    [Description("True if bare land proposal should be used for empty plots")]
    [Category("02.1 Regeneneration of Empty Plots")]
    [DefaultValue(true)]
    [DisplayName("Use Bare Land Proposal")]
    public bool UseBareLandProposal
    {
      get
      {
        return _useBareLandProposal;
      }
      set
      {
        // This flag and the threshold below are independent fields; setting it to false does not
        // hide MaxBareLandAllowed, since GetPropertyNamesToHide never lists that name.
        ChangeProperty(ref _useBareLandProposal, value, "UseBareLandProposal");
      }
    }

    /// <summary>
    /// A fraction of the plot shown as %, with a default of 0.3, that is 30%; unlike the other
    /// percentage settings here, its setter has no range check.
    /// </summary>
    [Description("Max bare land allowed before regeneration is enforced on empty plots")]
    [Category("02.1 Regeneneration of Empty Plots")]
    [DefaultValue(0.3)]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("%")]
    [DisplayName("Max Bare Land Allowed")]
    public double MaxBareLandAllowed
    {
      get
      {
        return _maxBareLandAllowed;
      }
      set
      {
        ChangeProperty(ref _maxBareLandAllowed, value, "MaxBareLandAllowed");
      }
    }
    #endregion
    #region Windthrows

    #region Wind Damage Model

    /// <summary>
    /// Turning this on reveals the storm parameters below only in the regional application;
    /// elsewhere GetPropertyNamesToHide hides this flag itself along with all of them.
    /// </summary>
    [Description("Use Wind Damage Model")]
    [DisplayName("Use Wind Damage Model")]
    [Category("09. Wind damage")]
    [DefaultValue(false)]
    [PropertyOrder(10)]
    public bool UseWindDamageModel
    {
      get
      {
        return _useWindDamageModel;
      }
      set
      {
        this.ChangeProperty(ref _useWindDamageModel, value, "UseWindDamageModel");
      }
    }

    [Description("Probability that all trees in a stand are blown down when a storm occurs. " +
                     "Such a stand will be final felled unless all trees are left as dead wood (i.e. if Dead Wood Proportion " +
                     "of Windthrown Trees is less than 100%.)")]
    [DisplayName("Probability All Trees Blow Down")]
    [Category("09. Wind damage")]
    [DefaultValue(0.64)]
    [PropertyOrder(20)]
    [TypeConverter(typeof(PercentTypeConverter))]
    public double ProbabilityForFinalFelling
    {
      get
      {
        return _probabilityForFinalFelling;
      }
      set
      {
        // A probability stored as a fraction, where 0.64 means 64 in 100 storm hits blow down the
        // whole stand; values outside 0 to 1 throw and leave the field unchanged.
        if (value < 0.0 || value > 1.0)
        {
          throw new ArgumentOutOfRangeException("Probability All Trees Blow Down must be between 0 and 1");
        }
        this.ChangeProperty(ref _probabilityForFinalFelling, value, "ProbabilityForFinalFelling");
      }
    }

    [Description("Wind throw proportion for a wind damaged stand that is not " +
                     "final felled. In these stands the windthrown trees will be extracted to a degree that depends on " +
                     "parameter 'Dead Wood Proportion of Windthrown Trees'." +
                     "The treatment will be flagged as a thinning.")]
    [DisplayName("Windthrow Proportion Other Stands")]
    [Category("09. Wind damage")]
    [DefaultValue(0.35)]
    [PropertyOrder(30)]
    [TypeConverter(typeof(PercentTypeConverter))]
    public double WindThrowProportionOtherStands
    {
      get
      {
        return _windThrowProportionOtherStands;
      }
      set
      {
        // Checked against the same 0 to 1 range; the default of 0.35 means 35% of trees are thrown
        // in a damaged stand that is not final felled.
        if (value < 0.0 || value > 1.0)
        {
          throw new ArgumentOutOfRangeException("Windthrow proportion must be between 0 and 100 %");
        }
        this.ChangeProperty(ref _windThrowProportionOtherStands, value, "WindThrowProportionOtherStands");
      }
    }

    [Description("Proportion of windthrown trees (volume) that is not extracted but left as dead wood")]
    [DisplayName("Dead Wood Proportion of Windthrown Trees")]
    [TypeConverter(typeof(PercentTypeConverter))]
    [Category("09. Wind damage")]
    [DefaultValue(0.08)]
    [PropertyOrder(40)]
    [Browsable(true)]
    public double DeadWoodProportionAfterStorm
    {
      get
      {
        return _deadWoodProportionAfterStorm;
      }
      set
      {
        // A value of 0.08 leaves 8% of windthrown volume as dead wood and extracts the other 92%;
        // out-of-range values throw before anything is stored.
        if (value < 0.0 || value > 1.0)
        {
          throw new ArgumentOutOfRangeException("Dead wood proprtion after storm must be between 0 and 1");
        }
        this.ChangeProperty(ref _deadWoodProportionAfterStorm, value, "DeadWoodProportionAfterStorm");
      }
    }

    [Description("Storm Exposure Data contains parameters used by the storm simulation model " +
        "and describes forest fragmentation and patch size in a county.")]
    [DisplayName("Storm Exposure Data")]
    [Category("09. Wind damage")]
    [PropertyOrder(50)]
    [ObjectDefaultValues(typeof(StormExposureSettings))]
    [TypeConverter(typeof(OpenDialogTypeConverter))]
    public StormExposureSettings StormExposure
    {
      get
      {
        return this._stormExposure;
      }
      set
      {
        // Stores the assigned object by reference; a table made by Clone gets its own copy when
        // this is set.
        ChangeProperty(ref _stormExposure, value, "StormExposure");
      }
    }


    [Description("Storm scenario parameters used to by the storm simulation model to simulate storms. Contains data for " +
        "each time period and county, for wind load of a storm and mean tree height in a county. " +
        "Since RegWise is not nessearily run county-wise the mean heights must be supplied.")]
    [DisplayName("Storm Scenario Parameters")]
    [Category("09. Wind damage")]
    [PropertyOrder(60)]
    [ObjectDefaultValues(typeof(StormHistorySettings))]
    [TypeConverter(typeof(OpenDialogTypeConverter))]
    public StormHistorySettings StormHistory
    {
      get
      {
        return this._stormHistory;
      }
      set
      {
        ChangeProperty(ref _stormHistory, value, "StormHistory");
      }
      
    }


    #endregion
    #endregion
    #region Nature Conservation Management
    #region Cleaning

    [Description("Settings for nature conservation understorey cleanings")]
    [DisplayName("Understorey Cleaning Settings")]
    [Category("10. Nature Conservation Management")]
    [ObjectDefaultValues(typeof(UnderstoreyCleaningSettings), SpeciesGroupCode.Unknown, 100, 7.0, 0.0, 0.0, AreaValueTypeEnum.Absolute, 0.0, 4)]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    [PropertyOrder(10)]
    public UnderstoreyCleaningSettings UnderstoreyCleaningSettings
    {
      get
      {
        return _understoreyCleaningSettings;
      }
      set
      {
        // Hidden outside the regional application even though it sits in the nature conservation
        // category; Clone copies it only when it is non-null.
        ChangeProperty(ref _understoreyCleaningSettings, value, "UnderstoreyCleaningSettings");
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Builds the list of property names the grid must hide, starting from the base list and adding
    /// names from the current field values, the active project and whether the regional application
    /// is running. Because it reads fields on each call, the result follows selections such as the
    /// thinning guide type as soon as they change. Every string must match a property name exactly
    /// for hiding to take effect.
    /// </summary>
    protected override IList<string> GetPropertyNamesToHide()
    {
      // Copies the base list so that adding names does not alter the list the base returned.
      List<string> hideProperties = new List<string>(base.GetPropertyNamesToHide());

      // remove seed tree parameters from display if not seed tree regeneration
      IProject project = Service<IProjectService>.Get().ActiveProject;
      // Without an active project, the regeneration-model hiding is skipped entirely and the
      // remaining rules still run.
      if (project != null)
      {
        foreach (ControlCategory category in new ProjectItemLoader<ControlCategory>(project).GetItems())
        {
          if (category.CategoryType == ControlCategoryType.ControlCategory)
          {
            // Only the basic-setting category that owns this very instance counts; the reference
            // comparison skips categories that hold a different table of the same type.
            ControlTable table = category.GetControlTable(this.GetType(), true);
            if (table == this)
            {
              ProductionModelControlTable prodTable = category.GetControlTable(typeof(ProductionModelControlTable), true) as ProductionModelControlTable;
              // A missing production table ends the search without hiding any regeneration
              // parameters.
              if (prodTable == null)
              {
                break;
              }

              // Simulation hides the seed-tree count and Deterministic hides the simulation
              // parameters; any other model type keeps both visible.
              switch (_regenerationModelType)
              {
                case PlantModelType.Simulation:
                  // hide seed tree parameters when only simulation is used
                  hideProperties.Add("NumberOfSeedTrees");
                  break;
                case PlantModelType.Database:
                  // hide regeneration simulation parameters when only deterministic is used
                  hideProperties.AddRange(new string[] {"DeterministicSimulation", "HeightTargetRegenerationModels"});
                  break;
                default:
                // do nothing
                  break;
              }
              // Once the owning category has been handled, no further categories are examined.
              break;
            }
          }
        }
      }

      // OnDeserialized maps the retired HeurekaCleaningOld value to HeurekaCleaning, so tables
      // loaded from older data still show their cleaning configuration here.
      if (_cleaningModelType != CleaningModelType.HeurekaCleaning)
      {
        hideProperties.Add("HeurekaCleaningConfiguration");
      }

      // ThinningGuideCoefficients is kept only for the zero value of ThinningGuideType, and each
      // checked guide type below keeps just its own coefficient set. With StemDensity selected,
      // for example, the polynomial, Ingvar-named and SKS coefficients are hidden, while the
      // stem-density coefficients and parameters stay visible.
      if (_thinningGuideType != default(ThinningGuideType))
      {
        hideProperties.Add("ThinningGuideCoefficients");
      }

      if(_thinningGuideType != ThinningGuideType.Polynomial)
      {
        hideProperties.Add("ThinningGuideCoefficientsPolynomial");
      }

      if (_thinningGuideType != ThinningGuideType.StemDensity)
      {
        hideProperties.Add("ThinningGuideCoefficientsStemDensity");
      }

      // ThinningGuideCoefficientsIngvar stays visible only for Logarithmic, while the two Ingvar
      // version properties further down stay visible only for Ingvar.
      if(_thinningGuideType != ThinningGuideType.Logarithmic)
      {
        hideProperties.Add("ThinningGuideCoefficientsIngvar");
      }

      if (_thinningGuideType != ThinningGuideType.SKS)
      {
        hideProperties.Add("ThinningGuideCoefficientsSKS");
      }

      if (_thinningGuideType != ThinningGuideType.Ingvar)
      {
        hideProperties.Add("IngvarThinningGuideVersionSpruce");
        hideProperties.Add("IngvarThinningGuideVersionPine");
      }

      if (_thinningGuideType != ThinningGuideType.StemDensity)
      {
        hideProperties.AddRange(new string[] {"StemDensityThinningGuideDelta", "StemDensityThinningGuideBeta",
                                              "StemDensityThinningGuideEpsilon", "StemDensityThinningGuideLowerCurveBounds",
                                              "StemDensityThinningGuideUpperCurveBounds", 
                                              "StemDensityThinningGuideLowerCurveCoefficient"});
      }

      // StemDensity is the one guide type that hides the reduction factors; every other type shows
      // them.
      if (_thinningGuideType == ThinningGuideType.StemDensity)
      {
        hideProperties.Add("ThinningGuideReductionFactors");

      }

      // RegenerationSettings is always hidden; RegenerationSettingsManager is the visible one,
      // except in the regional application where it is hidden too.
      hideProperties.Add("RegenerationSettings");
// Regionwise will be Heureka application but have its own RegenerationSettings class 
      // - so manager version is valid when Heureka as well as RW
      if(ProgramBase.IsRegionalApplication())
      {
        hideProperties.Add("RegenerationSettingsManager");
      }

// RW - tree retention settings are displayed differently in RW UI
      string[] treeRetentionProperties = new[] { "RetainedTreeCountDensity", "RetainedTreeCount", "RetainTreeVolumeDensity", "RetainTreeVolume" };
      // With retention off, all retention settings are hidden; with it on, exactly one of the four
      // quantity properties stays visible. For example, TreesPerArea hides RetainedTreeCount,
      // RetainTreeVolumeDensity and RetainTreeVolume, leaving RetainedTreeCountDensity.
      if (!_retainTrees)
      {
        hideProperties.AddRange(new[]{"TreeRetentionCondition", "RetentionPriority", "RetentionTime", "ShuffleRetentionClasses"  }.Concat(treeRetentionProperties));
      }
      else // _retainTrees
      {
        switch (_treeRetentionCondition)
        {
          case TreeRetentionCondition.TreesPerArea: // Hide RetainedTreeCount"
            hideProperties.AddRange(treeRetentionProperties.Where(s=> "RetainedTreeCountDensity" != s));
            break;
          case TreeRetentionCondition.TreesPerUnit: // Hide RetainedTreeCountDensity"
            hideProperties.AddRange(treeRetentionProperties.Where(s => "RetainedTreeCount" != s));
            break;
          case TreeRetentionCondition.VolumePerArea: // Hide RetainTreeVolume"
            hideProperties.AddRange(treeRetentionProperties.Where(s => "RetainTreeVolumeDensity" != s));
            break;
          case TreeRetentionCondition.VolumePerUnit: // Hide RetainTreeVolumeDensity"
            hideProperties.AddRange(treeRetentionProperties.Where(s => "RetainTreeVolume" != s));
            break;
          // A retention condition not listed here throws, so a new TreeRetentionCondition value
          // needs a matching case or the hide list cannot be built.
          default:
            throw new NotImplementedException("GetCategoryNamesToHide - " + _treeRetentionCondition.ToString());
        }
      }

      // Final-felling high stump settings and the thinning ones below are governed by separate
      // flags, so either group can be shown on its own.
      if (!_retainHighStumps)
      {
        hideProperties.AddRange(new string[] { "HighStumpsCount", "HighStumpsHeight", 
                                "HighStumpPriority"});
      }

      if (!_retainHighStumpsThinning)
      {
        hideProperties.AddRange(new string[] { "HighStumpsCountThinning", 
                                "HighStumpPriorityThinning" });
      }

      if(_youngStandThinningType == YoungStandThinningType.Biofuel)
      {
        hideProperties.Add("UnderstoreyDensityWhenBiofuelThinning");
      }

      // Storm parameters need both the regional application and the wind model flag. Outside the
      // regional application the flag itself is hidden too, so the model cannot be switched on
      // from the grid there.
      bool regionalStorm = ProgramBase.IsRegionalApplication();
      if (!_useWindDamageModel || !regionalStorm)
      {
        hideProperties.Add("ProbabilityForFinalFelling");
        hideProperties.Add("WindThrowProportionOtherStands");
        hideProperties.Add("StormExposure");
        hideProperties.Add("StormHistory");
        hideProperties.Add("DeadWoodProportionAfterStorm");
      }

      if (!regionalStorm)
      {
        hideProperties.Add("UseWindDamageModel");
        hideProperties.Add("UnderstoreyCleaningSettings");
      }

      if (hideProperties.Count > 0)
      {
        return hideProperties.ToArray();
      }

      return base.GetPropertyNamesToHide();
    }

    /// <summary>
    /// Returns a new empty list, so no categories are hidden and the base's category rules are not
    /// consulted.
    /// </summary>
    protected override IList<string> GetCategoryNamesToHide()
    {
      return new List<string>();
    }

    /// <summary>
    /// Produces an independent copy. MemberwiseClone copies every field, including references, so
    /// each nested settings object is then replaced with its own clone to keep edits on the copy
    /// from reaching the original. The objects from CleaningDeciduous down to MinFinalFellingAges
    /// are cloned without a null check and must be set; the rest are copied only when present and
    /// otherwise stay null, as in the source.
    /// </summary>
    public virtual TreatmentModelControlTable Clone()
    {
      TreatmentModelControlTable ctClone = (TreatmentModelControlTable)this.MemberwiseClone();
      ctClone.ClearEventHandlers();
      ctClone.CleaningDeciduous = this._cleaningDeciduous.Clone();
      ctClone.CleaningPine = this._cleaningPine.Clone();
      ctClone.CleaningSpruce = this._cleaningSpruce.Clone();
      ctClone.HeightTargetRegenerationModels = this._heightTargetRegenerationModels.Clone();
      // Written straight to the field rather than through a property, as are the retention and
      // high-stump priorities below, so no ChangeProperty call is made for these.
      ctClone._breedingSpecifications = this._breedingSpecifications.Clone();
      ctClone.HeurekaCleaningConfiguration = this._heurekaCleaningConfiguration.Clone();
      ctClone.RegenerationSettingsManager = this._regenerationSettings.Clone();
      ctClone.ThinningConfigurationManager = this._thinningConfiguration.Clone();
      ctClone.SelectionGuideCoefficients = this._selectionGuideCoefficients.Clone();
      // The cast uses as, so the property receives null if the cloned collection is not a
      // SpeciesIntCollection.
      ctClone.MinFinalFellingAges = this._minFinalFellingAges.Clone() as SpeciesIntCollection;
      if (_fuelRestriction != null) {ctClone.Restrictions = this._fuelRestriction.Clone();}
      if (_seedTreeControlParameters != null) {ctClone.SeedTreeControlParameter = this._seedTreeControlParameters.Clone();}
      if (_fertilizationSiteIndex != null) { ctClone.SiteIndex = this._fertilizationSiteIndex.Clone();}
      if (_basalAreaCalculatorSettings != null) { ctClone.ThinningGuideCoefficients = this._basalAreaCalculatorSettings.Clone(); }
      if (_basalAreaCalculatorSettingsIngvar != null) { ctClone.ThinningGuideCoefficientsIngvar = this._basalAreaCalculatorSettingsIngvar.Clone(); }
      if (_basalAreaCalculatorSettingsPolynomial != null) { ctClone.ThinningGuideCoefficientsPolynomial = this._basalAreaCalculatorSettingsPolynomial.Clone(); }
      if (_basalAreaCalculatorSettingsSKS != null) { ctClone.ThinningGuideCoefficientsSKS = this._basalAreaCalculatorSettingsSKS.Clone(); }
      if (_stemDensityCalculatorSettings != null) { ctClone.ThinningGuideCoefficientsStemDensity = this._stemDensityCalculatorSettings.Clone(); }
      if (_finalFellingSeedTrees != null) { ctClone.FinalFellingSeedTrees = this._finalFellingSeedTrees.Clone(); }
      if (_finalFellingShelterWood != null) { ctClone.FinalFellingShelterWood = this._finalFellingShelterWood.Clone(); }
      if (_fuelUtilization != null) { ctClone.Utilization = this._fuelUtilization.Clone(); }
      if (_forestFuelThinningUtilization != null) { ctClone.ForestFuelThinningUtilization = this._forestFuelThinningUtilization.Clone(); }
      if (_fuelStumpSpecies != null) { ctClone.ForestFuelStumpExtraction = this._fuelStumpSpecies.Clone(); }
      if (_meanHeightCleaning != null) { ctClone.MeanHeightCleaning = this._meanHeightCleaning.Clone(); }
      if (_fertilizationSoilMoistCodes != null) { ctClone.FertilizerSoilMoistCodes = this._fertilizationSoilMoistCodes.Clone(); }
      if (_firstThinningThresholds != null) { ctClone.FirstThinningThresholds = this._firstThinningThresholds.Clone(); }
      if (_thinningGuideReductionFactors != null) { ctClone.ThinningGuideReductionFactors = this._thinningGuideReductionFactors.Clone(); }

      if (CleaningPine != null) { ctClone.CleaningPine = this.CleaningPine.Clone(); }
      if (CleaningSpruce != null) { ctClone.CleaningSpruce = this.CleaningSpruce.Clone(); }
      if (CleaningDeciduous != null) { ctClone.CleaningDeciduous = this.CleaningDeciduous.Clone(); }
      if (_treeRetentionPriority != null) {ctClone._treeRetentionPriority = this._treeRetentionPriority.Clone(); }
      // Each priority clone is cast back to HighStumpRetentionPriority, and the final-felling and
      // thinning priorities are cloned separately so they remain distinct objects in the copy.
      if (_highStumpRetentionPriority != null) { ctClone._highStumpRetentionPriority = (HighStumpRetentionPriority)_highStumpRetentionPriority.Clone(); }
      if (_highStumpRetentionPriorityThinning != null) { ctClone._highStumpRetentionPriorityThinning = (HighStumpRetentionPriority)_highStumpRetentionPriorityThinning.Clone(); }
      if (_stormExposure != null) { ctClone.StormExposure = this._stormExposure.Clone(); }
      if (_stormHistory != null) { ctClone.StormHistory = this._stormHistory.Clone(); }
      if (_understoreyCleaningSettings != null) { ctClone.UnderstoreyCleaningSettings = this._understoreyCleaningSettings.Clone(); }
      if (_thinSpeciesProportionThreshold != null) { ctClone.ThinningSpeciesProportionThreshold = this._thinSpeciesProportionThreshold.Clone();}
      return ctClone;
    }

    /// <summary>
    /// Explicit interface member that delegates to the virtual typed Clone, so a derived table's
    /// override is also used when the table is cloned through ICloneable.
    /// </summary>
    object ICloneable.Clone()
    {
      return Clone();
    }

    public override int GetLatestVersion()
    {
      return 4;
    }

    /// <summary>
    /// Runs after the serializer has filled a loaded table's fields; rewriting the old enum value
    /// here means the rest of the class only has to handle HeurekaCleaning.
    /// </summary>
    [OnDeserialized()]
    internal void OnDeserialized(StreamingContext context)
    {
      // this was renamed to clean up the UI a bit. Just make sure the programmatical value is set correct here (yes this is how Heureka does back compatability)
      if(_cleaningModelType == CleaningModelType.HeurekaCleaningOld)
      {
        _cleaningModelType = CleaningModelType.HeurekaCleaning;
      }
    }

    /// <summary>
    /// Both pine conditions must hold, using the stand state before treatment and inclusive limits.
    /// With minimums of 50 stems and 20 volume, a stand at exactly 50 stems and 25 volume
    /// qualifies, while one with 80 stems and 19 volume does not. A null tUnit throws
    /// NullReferenceException.
    /// </summary>
    public bool IsSeedTreeApplicable(TreatmentUnit tUnit)
    {
      return tUnit.Before.SpeciesNoOfStems[SpeciesGroupCode.Pine] >= _minPineStemsForSeedTree &&
          tUnit.Before.SpeciesVolume[SpeciesGroupCode.Pine] >= _minPineVolumeForSeedTree;
    }

    [Serializable]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    public partial class ForestFuelUtilization : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
      /// <summary>
      /// Fractions of each residual part taken out as forest fuel, split between the top and the
      /// rest of the stem, plus the stump.
      /// </summary>
      private double _top, _needlesTop, _needlesNotTop,
          _branchesTop, _branchesNotTop, _stump, 
          _deadBranchesTop, _deadBranchesNotTop;

      /// <summary>
      /// Parameter order differs from field order: branches come before needles, NotTop comes
      /// before Top for branches, and Top comes before NotTop for needles. Positional callers must
      /// therefore follow this signature rather than the field list.
      /// </summary>
      public ForestFuelUtilization(double top, double branchesNotTop, double branchesTop, double deadBranchesNotTop, double deadBranchesTop, double needlesTop, double needlesNotTop, double stump)
      {
        this._top = top;
        this._needlesTop = needlesTop;
        this._needlesNotTop = needlesNotTop;
        this._branchesNotTop = branchesNotTop;
        this._branchesTop = branchesTop;
        this._deadBranchesTop = deadBranchesTop;
        this._deadBranchesNotTop = deadBranchesNotTop;
        this._stump = stump;
      }

      /// <summary>
      /// Reads the values back by field-name keys. The two dead-branch values are read only when
      /// present, so data saved without them loads with 0.0 for both. Every other key must exist,
      /// since GetDouble throws SerializationException when a name is missing. A null info leaves
      /// all eight fractions at 0.0.
      /// </summary>
      protected ForestFuelUtilization(SerializationInfo info, StreamingContext context)
      {
        if (info != null)
        {
          // Collects the stored names once, so the optional keys can be tested before they are
          // read.
          IList<string> names = SerializationHelper.GetSerializedNames(info);
          this._top = info.GetDouble("_top");
          this._branchesNotTop = info.GetDouble("_branchesNotTop");
          this._branchesTop = info.GetDouble("_branchesTop");

          if (names.Contains("_deadBranchesTop"))
          {
            this._deadBranchesTop = info.GetDouble("_deadBranchesTop");
          }
          if (names.Contains("_deadBranchesNotTop"))
          {
            this._deadBranchesNotTop = info.GetDouble("_deadBranchesNotTop");
          }

          this._needlesTop = info.GetDouble("_needlesTop");
          this._needlesNotTop = info.GetDouble("_needlesNotTop");
          this._stump = info.GetDouble("_stump");
        }
      }

      [Description("Proportion of top included in harvest residuals, %")]
      [DefaultValue(1.0)]
      [TypeConverter(typeof(PercentTypeConverter))]
      public double Top
      {
        // The fraction of the top taken, where the default of 1.0 means the whole top; unlike the
        // outer table's percentages, no 0 to 1 check is made.
        get
        {
          return this._top;
        }
        set
        {
          this.ChangeProperty(ref this._top, value, "Top");
        }
      }

      [Description("Yield of branches below end cut, %")]
      [DefaultValue(0.75)]
      [TypeConverter(typeof(PercentTypeConverter))]
      public double BranchesNotTop
      {
        get
        {
          return _branchesNotTop;
        }
        // Set through ChangeProperty with its own name, like Top; the default of 0.75 means three
        // quarters of the branches below the end cut.
        set
        {
          ChangeProperty(ref _branchesNotTop, value, "BranchesNotTop");
        }
      }
    }
  }
}
