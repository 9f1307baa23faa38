/*
 * Property accessors and support code for the treatment-model control table: thinning high stumps,
 * dead wood left after felling, checkerboard felling, bare-land regeneration, wind damage and
 * understorey cleaning. Every setter passes its backing field by reference to the base
 * ChangeProperty, and some first reject values outside 0–1. GetPropertyNamesToHide builds the list
 * of property names a property view should hide, from the current model selections, the control
 * category in the active project that owns this instance, and whether the regional application is
 * running. Clone takes a memberwise copy and then replaces the referenced settings objects with
 * their own Clone results. OnDeserialized maps a legacy cleaning model value, and the nested
 * CleaningSettings holds the stem density target coefficients and bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DomainPrimitives;
using Teldevex.Heureka.BaseLayer.Persistence;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ContinuousRetention;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public partial class TreatmentModelControlTable : ControlTable, ICloneable
    {
        #region "Properties for CategoryX.Y High Stumps when Thinning"

        /// <summary>
        /// This setter has no range check. GetPropertyNamesToHide hides this property, together
        /// with HighStumpPriorityThinning, whenever _retainHighStumpsThinning is false.
        /// </summary>
        [DefaultValue(3.0), Category("08.3 High Stumps when Thinning")]
        [Description("Number of high stumps to retain (trees/ha)"), PropertyOrder(402), DisplayName("High Stumps/ha"), TypeConverter(typeof(UnitTypeConverter))]
        [Unit("trees/ha")]
        public double HighStumpsCountThinning
        {
            get { return _highStumpsCountThinning; }
            set { ChangeProperty(ref _highStumpsCountThinning, value); }
        }

        /// <summary>
        /// The default instance comes from the Thinning preset named in ObjectDefaultValues. Clone
        /// replaces this field with its own Clone result, cast back to HighStumpRetentionPriority.
        /// </summary>
        [Description("Priority settings for trees to leave high stumps for"), Category("08.3 High Stumps when Thinning"), DisplayName("High Stump Priority")]
        [ObjectDefaultValues(typeof(HighStumpRetentionPriority), HighStumpRetentionPriority.DefaultHighStumpRetentionPriority.Thinning)]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        [PropertyOrder(403)]
        public HighStumpRetentionPriority HighStumpPriorityThinning
        {
            get
            {
                return _highStumpRetentionPriorityThinning;
            }
            set
            {
                ChangeProperty(ref _highStumpRetentionPriorityThinning, value);
            }
        }

        /// <summary>
        /// The value is stored as a fraction even though the unit shown is %. The setter accepts
        /// 0.0 through 1.0 inclusive, so 0.25 is accepted and 25 throws.
        /// </summary>
        [Description("Proportion of cut stems to leave in forest as dead wood after a thinning treatment."), Category("08.4 Leave stems in forest after treatment"), DefaultValue(0d),
        DisplayName("Leave After Thinning"), TypeConverter(typeof(UnitTypeConverter)), Unit("%"), PropertyOrder(100)]
        public double CutStemsToLeaveInForestAfterThinning
        {
            get { return _cutStemsToLeaveInForestAfterThinning; }
            set
            {
                // The check runs before ChangeProperty, so a rejected value leaves the stored
                // proportion unchanged. Both bounds are inclusive: 1.0 passes and 1.01 throws.
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Leave after thinning must be between 0 and 100%");
                ChangeProperty(ref _cutStemsToLeaveInForestAfterThinning, value);
            }
        }

        /// <summary>
        /// This is the final-felling counterpart of the thinning proportion above. It uses the same
        /// fraction storage and the same inclusive 0–1 check.
        /// </summary>
        [Description("Proportion of cut stems to leave in forest as dead wood after a final felling treatment."), Category("08.4 Leave stems in forest after treatment"), DefaultValue(0d),
       DisplayName("Leave After Final Felling"), TypeConverter(typeof(UnitTypeConverter)), Unit("%"), PropertyOrder(101)]
        public double CutStemsToLeaveInForestAfterFinalFelling
        {
            get { return _cutStemsToLeaveInForestAfterFinalFelling; }
            set
            {
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Leave after final felling must be between 0 and 100%");
                ChangeProperty(ref _cutStemsToLeaveInForestAfterFinalFelling, value);
            }
        }

        #endregion

        #region "Properties for CategoryX.Y Checkerboard Felling"

        /// <summary>
        /// The height is in metres, with a default of 2.5. The setter accepts any double without
        /// validation.
        /// </summary>
        [DefaultValue(2.5), Category("05.1 Checkerboard Felling")]
        [Description("Height threshold to await before felling is performed on the other half of the stand"),
            DisplayName("Height Threshold (m)"), PropertyOrder(502), TypeConverter(typeof(UnitTypeConverter)), Unit("m")]
        public double CheckerboardFellingHeight
        {
            get
            {
                return _checkerboardFellingHeight;
            }
            set
            {
                ChangeProperty(ref _checkerboardFellingHeight, value);
            }
        }

        /// <summary>
        /// The value counts periods rather than years, so the default of 5 allows up to 25 years by
        /// the description's 5-year period. The setter performs no range check.
        /// </summary>
        [DefaultValue(5), Category("05.1 Checkerboard Felling")]
        [Description("Maximum number of 5-year periods to wait before felling treatment is performed on the other half of the stand"),
            DisplayName("Max Periods to Wait"), PropertyOrder(503), TypeConverter(typeof(UnitTypeConverter))]
        public int CheckerboardFellingMaxPeriods
        {
            get
            {
                return _checkerboardMaxPeriods;
            }
            set
            {
                ChangeProperty(ref _checkerboardMaxPeriods, value);
            }
        }

        #endregion

        #region "Properties for Category02.1 Regeneration of Empty Plots"

        /// <summary>
        /// This flag is stored and exposed as given. Nothing in this file reads it.
        /// </summary>
        [Description("True if bare land proposal should be used for empty plots"), Category("02.1 Regeneneration of Empty Plots"),
      DefaultValue(true), DisplayName("Use Bare Land Proposal")]
        public bool UseBareLandProposal
        {
            get
            {
                return _useBareLandProposal;
            }
            set
            {
                ChangeProperty(ref _useBareLandProposal, value);
            }
        }

        /// <summary>
        /// The default of 0.3 is shown with unit %. Unlike the leave-in-forest proportions, this
        /// setter does not enforce the 0–1 range.
        /// </summary>
        [Description("Max bare land allowed before regeneration is enforced on empty plots"), Category("02.1 Regeneneration of Empty Plots"),
        DefaultValue(0.3d), DisplayName("Max Bare Land Allowed"), TypeConverter(typeof(UnitTypeConverter)), Unit("%")]
        public double MaxBareLandAllowed
        {
            get
            {
                return _maxBareLandAllowed;
            }
            set
            {
                ChangeProperty(ref _maxBareLandAllowed, value);
            }
        }

        #endregion
        

        #region "09. Wind Damage"

        /// <summary>
        /// This switch controls whether five storm properties are visible. GetPropertyNamesToHide
        /// hides those properties when the switch is off, and hides the switch itself outside the
        /// regional application.
        /// </summary>
        [Description("Use Wind Damage Model"), DisplayName("Use Wind Damage Model"), Category("09. Wind damage"), DefaultValue(false), PropertyOrder(10)]
        public bool UseWindDamageModel
        {
            get
            {
                return _useWindDamageModel;
            }
            set
            {
                ChangeProperty(ref _useWindDamageModel, value);
            }
        }

        /// <summary>
        /// The probability is a fraction with an inclusive 0–1 check. An out-of-range value throws
        /// before the field changes.
        /// </summary>
        [Description("Probability that all trees in a stand are blown down when a storm occurs. Such a stand will be final felled " +
            "unless all trees are left as dead wood (i.e. if Dead Wood Proportion of Windthrown Trees is less than 100%.)")]
        [DisplayName("Probability All Trees Blow Down"), Category("09. Wind damage"), DefaultValue(0.64), PropertyOrder(20)]
        [TypeConverter(typeof(PercentTypeConverter))]
        public double ProbabilityForFinalFelling
        {
            get { return _probabilityForFinalFelling; }
            set
            {
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Probability All Trees Blow Down must be between 0 and 1");
                ChangeProperty(ref _probabilityForFinalFelling, value);
            }
        }

        /// <summary>
        /// The proportion is a fraction, and 0–1 is enforced by the check below. The default of
        /// 0.35 means 35% of trees are windthrown in stands that are not final felled.
        /// </summary>
        [Description("Wind throw proportion for a wind damaged stand that is not final felled. " +
            "In these stands the windthrown trees will be extracted to a degree that depends on parameter 'Dead Wood Proportion of Windthrown Trees'." +
            "The treatment will be flagged as a thinning.")]
        [DisplayName("Windthrow Proportion Other Stands"), Category("09. Wind damage"), DefaultValue(0.35), PropertyOrder(30)]
        [TypeConverter(typeof(PercentTypeConverter))]
        public double WindThrowProportionOtherStands
        {
            get { return _windThrowProportionOtherStands; }
            set
            {
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Windthrow proportion must be between 0 and 100 %");
                ChangeProperty(ref _windThrowProportionOtherStands, value);
            }
        }

        /// <summary>
        /// The check enforces an inclusive 0–1 fraction. The default of 0.08 leaves 8% of
        /// windthrown volume in the forest.
        /// </summary>
        [Description("Proportion of windthrown trees (volume) that is not extracted but left as dead wood"), DisplayName("Dead Wood Proportion of Windthrown Trees")]
        [TypeConverter(typeof(PercentTypeConverter))]
        [Category("09. Wind damage"), DefaultValue(0.08), PropertyOrder(40), Browsable(true)]
        public double DeadWoodProportionAfterStorm
        {
            get { return _deadWoodProportionAfterStorm; }
            set
            {
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Dead wood proprtion after storm must be between 0 and 1");
                ChangeProperty(ref _deadWoodProportionAfterStorm, value);
            }
        }

        /// <summary>
        /// The default object is built from StormExposureSettings through ObjectDefaultValues and
        /// is edited in a dialog. Clone replaces the reference with a cloned copy when it is not
        /// null.
        /// </summary>
        [Description("Storm Exposure Data contains parameters used by the storm simulation model and describes forest fragmentation and patch size in a county."), DisplayName("Storm Exposure Data")]
        [Category("09. Wind damage"), PropertyOrder(50)]
        [ObjectDefaultValues(typeof(StormExposureSettings))]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        public StormExposureSettings StormExposure
        {
            get
            {
                return _stormExposure;
            }
            set
            {
                ChangeProperty(ref _stormExposure, value);
            }
        }

        /// <summary>
        /// The blank line inside the attribute list has no effect. The attributes below still apply
        /// to this property.
        /// </summary>
        [Description("Storm scenario parameters used to by the storm simulation model to simulate storms. Contains data for each time period and county, " +
           "for wind load of a storm and mean tree height in a county. Since RegWise is not nessearily run county-wise the mean heights must be supplied."), DisplayName("Storm Scenario Parameters"),
       Category("09. Wind damage"), PropertyOrder(60)]

        [ObjectDefaultValues(typeof(StormHistorySettings))]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        public StormHistorySettings StormHistory
        {
            get
            {
                return _stormHistory;
            }
            set
            {
                ChangeProperty(ref _stormHistory, value);
            }
        }

        #endregion

        #region "10. Nature Conservation Management"

        /// <summary>
        /// The ObjectDefaultValues arguments supply the default settings object. The property is
        /// hidden outside the regional application.
        /// </summary>
        [Description("Settings for nature conservation understorey cleanings"), DisplayName("Understorey Cleaning Settings"), Category("10. Nature Conservation Management")]
        [ObjectDefaultValues(typeof(UnderstoreyCleaningSettings), SpeciesGroupCode.Unknown, 100, 7d, 0d, 0d, AreaValueTypeEnum.Absolute, 0d, 4)]
        [TypeConverter(typeof(DefaultValueObjectConverter)), PropertyOrder(10)]
        public UnderstoreyCleaningSettings UnderstoreyCleaningSettings
        {
            get
            {
                return _understoreyCleaningSettings;
            }
            set
            {
                ChangeProperty(ref _understoreyCleaningSettings, value);
            }
        }

        #endregion

        /// <summary>
        /// The method starts from the base list and appends names according to the current field
        /// values. Names can be appended more than once, for example
        /// ThinningGuideCoefficientsStemDensity and the stem-density parameters under the same
        /// condition. The result is returned as an array.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            // The names are copied into a new list so that adding entries does not modify the
            // collection returned by the base class.
            var result = new List<string>(base.GetPropertyNamesToHide());

            // When no project is active, the regeneration-model checks inside the block are
            // skipped entirely. The remaining rules still apply.
            var project = Service<IProjectService>.Get().ActiveProject;
            if (project != null)
            {
                // The loop searches the project's control categories for the one that owns this
                // exact table instance.
                foreach (var cc in new ProjectItemLoader<ControlCategory>(project).GetItems())
                {
                    // Categories of another type are skipped, and so are categories whose table of
                    // this type is a different object. The comparison is by reference, not by
                    // value.
                    if (cc.CategoryType != ControlCategoryType.TreatmentModel || (cc.GetControlTable(GetType(), true) != this))
                    {
                        continue;
                    }

                    // The owning category's production model table is only tested for presence. If
                    // it is missing, the search stops without adding the regeneration-related
                    // names.
                    var pmct = cc.GetControlTable(typeof(ProductionModelControlTable), true) as ProductionModelControlTable;
                    if (pmct == null)
                    {
                        break;
                    }

                    // The choice depends on this table's own _regenerationModelType. Simulation
                    // hides NumberOfSeedTrees, BarePlot hides the two names below, and any other
                    // type adds nothing.
                    if (_regenerationModelType == PlantModelType.Simulation)
                    {
                        result.Add("NumberOfSeedTrees");
                    }
                    else if (_regenerationModelType == PlantModelType.BarePlot)
                    {
                        result.AddRange(new[] {
                            "DeterministicSimulation",
                            "HeightTargetRegenerationModels"
                        });
                    }
                    // Only the first category that owns this instance is considered.
                    break;
                }
            }

            // Each coefficient set stays visible only for its own guide type. With Polynomial
            // selected, for example, ThinningGuideCoefficients, the StemDensity, Ingvar and SKS
            // sets and both Ingvar version properties are hidden, leaving only
            // ThinningGuideCoefficientsPolynomial. Logarithmic is the type that keeps
            // ThinningGuideCoefficientsIngvar visible.
            if (_cleaningModelType != CleaningModelType.HeurekaCleaning)
            {
                result.Add("HeurekaCleaningConfiguration");
            }
            if (_thinningGuideType != ThinningGuideType.HigherXThinningGuide)
            {
                result.Add("ThinningGuideCoefficients");
            }
            if (_thinningGuideType != ThinningGuideType.Polynomial)
            {
                result.Add("ThinningGuideCoefficientsPolynomial");
            }
            if (_thinningGuideType != ThinningGuideType.StemDensity)
            {
                result.Add("ThinningGuideCoefficientsStemDensity");
            }
            if (_thinningGuideType != ThinningGuideType.Logarithmic)
            {
                result.Add("ThinningGuideCoefficientsIngvar");
            }
            if (_thinningGuideType != ThinningGuideType.SKS)
            {
                result.Add("ThinningGuideCoefficientsSKS");
            }
            if (_thinningGuideType != ThinningGuideType.Ingvar)
            {
                result.Add("IngvarThinningGuideVersionSpruce");
                result.Add("IngvarThinningGuideVersionPine");
            }

            // The stem-density curve parameters are shown only for the StemDensity guide. The
            // reduction factors follow the opposite rule and are hidden exactly when StemDensity
            // is selected.
            if (_thinningGuideType != ThinningGuideType.StemDensity)
            {
                result.AddRange(new[] {
                    "StemDensityThinningGuideDelta",
                    "StemDensityThinningGuideBeta",
                    "StemDensityThinningGuideEpsilon",
                    "StemDensityThinningGuideLowerCurveBounds",
                    "StemDensityThinningGuideUpperCurveBounds",
                    "StemDensityThinningGuideLowerCurveCoefficient"
                });
            }
            if (_thinningGuideType == ThinningGuideType.StemDensity)
            {
                result.Add("ThinningGuideReductionFactors");
            }

            // RegenerationSettings is hidden unconditionally. RegenerationSettingsManager is
            // additionally hidden in the regional application.
            result.Add("RegenerationSettings");
            if (ProgramBase.IsRegionalApplication())
            {
                result.Add("RegenerationSettingsManager");
            }

            // These are the four alternative retention amount properties. When retention is on,
            // exactly one of them stays visible, chosen by _treeRetentionCondition.
            var retentionVariables = new[]
            {
                "RetainedTreeCountDensity",
                "RetainedTreeCount",
                "RetainTreeVolumeDensity",
                "RetainTreeVolume"
            };

            // With tree retention off, the retention condition, priority, time and shuffle
            // properties are hidden, along with all four amount properties.
            if (!_retainTrees)
            {
                result.AddRange(new[] {
                    "TreeRetentionCondition",
                    "RetentionPriority",
                    "RetentionTime",
                    "ShuffleRetentionClasses"
                }.Concat(retentionVariables));
            } else
            {
                // Each case hides the three amounts that do not match the condition. TreesPerArea,
                // for example, keeps only RetainedTreeCountDensity and VolumePerUnit keeps only
                // RetainTreeVolume. Any other enum value throws NotImplementedException, so a new
                // condition needs its own case here.
                switch (_treeRetentionCondition)
                {
                    case TreeRetentionCondition.TreesPerArea:
                        result.AddRange(retentionVariables.Where(s => s != "RetainedTreeCountDensity"));
                        break;
                    case TreeRetentionCondition.TreesPerUnit:
                        result.AddRange(retentionVariables.Where(s => s != "RetainedTreeCount"));
                        break;
                    case TreeRetentionCondition.VolumePerArea:
                        result.AddRange(retentionVariables.Where(s => s != "RetainTreeVolumeDensity"));
                        break;
                    case TreeRetentionCondition.VolumePerUnit:
                        result.AddRange(retentionVariables.Where(s => s != "RetainTreeVolume"));
                        break;
                    default:
                        throw new NotImplementedException("GetCategoryNamesToHide - " + _treeRetentionCondition);
                }
            }

            // The final-felling high-stump settings are hidden while high-stump retention is off.
            // The thinning variants are handled separately below.
            if (!_retainHighStumps)
            {
                result.AddRange(new[]
                {
                   "HighStumpsCount",
                   "HighStumpsHeight",
                   "HighStumpPriority"
                });
            }
            if (!_retainHighStumpsThinning)
            {
                result.AddRange(new[]
                {
                   "HighStumpsCountThinning",
                   "HighStumpPriorityThinning"
                });
            }

            // The understorey density property is hidden when the young-stand thinning type is
            // Biofuel, and shown for every other type.
            if (_youngStandThinningType == YoungStandThinningType.Biofuel)
            {
                result.Add("UnderstoreyDensityWhenBiofuelThinning");
            }

            // The regional check is evaluated once here and reused by both rules below.
            var isRegionalApplication = Teldevex.Heureka.DomainLayer.Applications.ProgramBase.IsRegionalApplication();
            // The storm detail properties need both the wind damage model and the regional
            // application. Failing either condition hides all five.
            if (!_useWindDamageModel || !isRegionalApplication)
            {
                result.Add("ProbabilityForFinalFelling");
                result.Add("WindThrowProportionOtherStands");
                result.Add("StormExposure");
                result.Add("StormHistory");
                result.Add("DeadWoodProportionAfterStorm");
            }
           
            // Outside the regional application, the wind damage switch and the understorey
            // cleaning settings are hidden as well, so no wind damage property remains visible
            // there.
            if (!isRegionalApplication)
            {
                result.Add("UseWindDamageModel");                
                result.Add("UnderstoreyCleaningSettings");
            }
            if (result.Count > 0)
            {
                return result.ToArray();
            }

            return base.GetPropertyNamesToHide();
        }

        /// <summary>
        /// No categories are ever hidden. Each call returns a new, empty list.
        /// </summary>
        protected override IList<string> GetCategoryNamesToHide()
        {
            return new List<string> { };
        }

       

        /// <summary>
        /// The method returns a copy whose referenced settings objects are replaced by their own
        /// Clone results. Fields in the first group are cloned without a null check, so those
        /// references must be non-null on the source.
        /// </summary>
        public virtual TreatmentModelControlTable Clone()
        {
            // MemberwiseClone copies value fields directly and copies reference fields as the same
            // references. The lines below then reassign the referenced settings objects.
            TreatmentModelControlTable clone = (TreatmentModelControlTable)this.MemberwiseClone();
            // This is called on the copy before any setter below runs. The copy starts with
            // whatever handler references MemberwiseClone carried over from the original, and this
            // call clears them before the reassignments go through ChangeProperty.
            clone.ClearEventHandlers();
            clone.CleaningDeciduous = this._cleaningDeciduous.Clone();
            clone.CleaningPine = this._cleaningPine.Clone();
            clone.CleaningSpruce = this._cleaningSpruce.Clone();
            clone.HeightTargetRegenerationModels = this._heightTargetRegenerationModels.Clone();
            // Some fields, such as this one and the retention priorities below, are assigned
            // directly rather than through their property setters.
            clone._breedingSpecifications = this._breedingSpecifications.Clone();
            clone.HeurekaCleaningConfiguration = this._heurekaCleaningConfiguration.Clone();
            clone.RegenerationSettingsManager = this._regenerationSettings.Clone();
            clone.ThinningConfigurationManager = this._thinningConfiguration.Clone();
            clone.SelectionGuideCoefficients = this._selectionGuideCoefficients.Clone();
            // The as cast yields null if the cloned object is not a SpeciesIntCollection.
            clone.MinFinalFellingAges = this._minFinalFellingAges.Clone() as SpeciesIntCollection;
            // From here on, each optional reference is cloned only when it is set. A null field
            // stays null on the copy, as MemberwiseClone left it.
            if (this._fuelRestriction != null)
                clone.Restrictions = this._fuelRestriction.Clone();
            if (this._seedTreeControlParameters != null)
                clone.SeedTreeControlParameter = this._seedTreeControlParameters.Clone();
            if (this._fertilizationSiteIndex != null)
                clone.SiteIndex = this._fertilizationSiteIndex.Clone();
            if (this._basalAreaCalculatorSettings != null)
                clone.ThinningGuideCoefficients = this._basalAreaCalculatorSettings.Clone();
            if (this._basalAreaCalculatorSettingsIngvar != null)
                clone.ThinningGuideCoefficientsIngvar = this._basalAreaCalculatorSettingsIngvar.Clone();
            if (this._basalAreaCalculatorSettingsPolynomial != null)
                clone.ThinningGuideCoefficientsPolynomial = this._basalAreaCalculatorSettingsPolynomial.Clone();
            if (this._basalAreaCalculatorSettingsSKS != null)
                clone.ThinningGuideCoefficientsSKS = this._basalAreaCalculatorSettingsSKS.Clone();
            if (this._stemDensityCalculatorSettings != null)
                clone.ThinningGuideCoefficientsStemDensity = this._stemDensityCalculatorSettings.Clone();
            if (this._finalFellingSeedTrees != null)
                clone.FinalFellingSeedTrees = this._finalFellingSeedTrees.Clone();
            if (this._finalFellingShelterWood != null)
                clone.FinalFellingShelterWood = this._finalFellingShelterWood.Clone();
            if (this._fuelUtilization != null)
                clone.Utilization = this._fuelUtilization.Clone();
            if (this._forestFuelThinningUtilization != null)
                clone.ForestFuelThinningUtilization = this._forestFuelThinningUtilization.Clone();
            if (this._fuelStumpSpecies != null)
                clone.ForestFuelStumpExtraction = this._fuelStumpSpecies.Clone();
            if (this._meanHeightCleaning != null)
                clone.MeanHeightCleaning = this._meanHeightCleaning.Clone();
            if (this._fertilizationSoilMoistCodes != null)
                clone.FertilizerSoilMoistCodes = this._fertilizationSoilMoistCodes.Clone();
            if (this._firstThinningThresholds != null)
                clone.FirstThinningThresholds = this._firstThinningThresholds.Clone();
            if (this._thinningGuideReductionFactors != null)
                clone.ThinningGuideReductionFactors = this._thinningGuideReductionFactors.Clone();
            if (this.CleaningPine != null)
                clone.CleaningPine = this.CleaningPine.Clone();
            if (this.CleaningSpruce != null)
                clone.CleaningSpruce = this.CleaningSpruce.Clone();
            if (this.CleaningDeciduous != null)
                clone.CleaningDeciduous = this.CleaningDeciduous.Clone();
            if (this._treeRetentionPriority != null)
                clone._treeRetentionPriority = this._treeRetentionPriority.Clone();
            if (this._highStumpRetentionPriority != null)
                clone._highStumpRetentionPriority = this._highStumpRetentionPriority.Clone() as HighStumpRetentionPriority;
            if (this._highStumpRetentionPriorityThinning != null)
                clone._highStumpRetentionPriorityThinning = this._highStumpRetentionPriorityThinning.Clone() as HighStumpRetentionPriority;
            if (this._stormExposure != null)
                clone.StormExposure = this._stormExposure.Clone();
            if (this._stormHistory != null)
                clone.StormHistory = this._stormHistory.Clone();
            if (this._understoreyCleaningSettings != null)
                clone.UnderstoreyCleaningSettings = this._understoreyCleaningSettings.Clone();
            if (this._thinSpeciesProportionThreshold != null)
                clone.ThinningSpeciesProportionThreshold = this._thinSpeciesProportionThreshold.Clone();
            return clone;
        }

        /// <summary>
        /// The explicit ICloneable implementation forwards to the typed Clone. It returns the same
        /// deep-replaced copy as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override int GetLatestVersion()
        {
            return 4;
        }

        #region Serializationcallbacks

        /// <summary>
        /// After deserialization, saved data holding the legacy HeurekaCleaningOld value is mapped
        /// to HeurekaCleaning. Every other cleaning model value is left unchanged.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            if (_cleaningModelType == CleaningModelType.HeurekaCleaningOld)
            {
                _cleaningModelType = CleaningModelType.HeurekaCleaning;
            }
        }

        #endregion

        #region CleaningSettings

        /// <summary>
        /// Check to see if a tunit qualifies for seed tree retention.
        /// </summary>
        public bool IsSeedTreeApplicable(TreatmentUnit tUnit)
        {
            // Both conditions read the unit's Before state and both comparisons are inclusive. A
            // unit qualifies only if its pine stem count and its pine volume each reach their
            // thresholds, so a unit with exactly the minimum pine stems but too little pine volume
            // is rejected.
            return tUnit.Before.SpeciesNoOfStems[SpeciesGroupCode.Pine] >= _minPineStemsForSeedTree
                && tUnit.Before.SpeciesVolume[SpeciesGroupCode.Pine] >= _minPineVolumeForSeedTree;
        }

        [Serializable, TypeConverter(typeof(DefaultValueObjectConverter))]
        public partial class CleaningSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            /// <summary>
            /// According to the property descriptions, the target stem count is alfa + beta *
            /// siteindex. With alfa 1000, beta 50 and site index 24, the target is 2200 stems/ha.
            /// </summary>
            private double _alfa;
            private double _beta;
            /// <summary>
            /// These are the stem bounds in stems/ha. The property setters keep Min &lt;= Max, but
            /// the constructors assign the values without checking.
            /// </summary>
            private int _min;
            private int _max;

            /// <summary>
            /// This constructor fills in the default bounds of 2200 and 2800 stems/ha.
            /// </summary>
            public CleaningSettings(double alfa, double beta)
            {
                _alfa = alfa;
                _beta = beta;
                _min = 2200;
                _max = 2800;
            }

            public CleaningSettings(double alfa, double beta, int min, int max)
            {
                _alfa = alfa;
                _beta = beta;
                _min = min;
                _max = max;
            }

            /// <summary>
            /// A null info leaves all four fields at zero. If reading either _min or _max throws,
            /// for example when older serialized data lacks them, both fields are reset to 2200 and
            /// 2800, even if _min was read successfully.
            /// </summary>
            protected CleaningSettings(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    // Alfa and beta are read outside the try block, so a stream missing either one
                    // throws from this constructor.
                    _alfa = (double)info.GetValue("_alfa", typeof(double));
                    _beta = (double)info.GetValue("_beta", typeof(double));
                    try
                    {
                        _min = (int)info.GetValue("_min", typeof(int));
                        _max = (int)info.GetValue("_max", typeof(int));
                    }
                    catch
                    {
                        _min = 2200;
                        _max = 2800;
                    }
                }
            }

            [Description("Coefficient alfa in stem density target function (nbStems = alfa + beta * siteindex)")]
            public virtual double Alfa
            {
                get { return _alfa; }
                set { ChangeProperty(ref _alfa, value); }
            }

            [Description("Coefficient beta in stem density target function (nbStems = alfa + beta * siteindex)")]
            public virtual double Beta
            {
                get
                {
                    return _beta;
                }
                set
                {
                    ChangeProperty(ref _beta, value);
                }
            }

            [Description("Minimum number of stems (per ha)"), Unit("stems/ha")]
            public virtual int Min
            {
                get
                {
                    return _min;
                }
                set
                {
                    // Zero passes this check, and only negative values are rejected. Because Min
                    // is checked against the current Max, moving both bounds upward must set Max
                    // first. Going from 2200–2800 to 3000–3500, setting Min to 3000 first throws,
                    // while setting Max to 3500 and then Min to 3000 succeeds.
                    if (value < 0)
                    {
                        throw new ArgumentOutOfRangeException("value", "Min number of stems must be > 0");
                    }
                    else if (value > _max)
                    {
                        throw new ArgumentOutOfRangeException("value", "Min number of stems must be <= max number");
                    }
                    ChangeProperty(ref _min, value);
                }
            }

            [Description("Maximum number of stems (per ha)"), Unit("stems/ha")]
            public virtual int Max
            {
                get
                {
                    return _max;
                }
                set
                {
                    // Max is validated against the current Min, so lowering both bounds must set
                    // Min first. The rejected value never reaches ChangeProperty.
                    if (value < 0)
                    {
                        throw new ArgumentOutOfRangeException("value", "Max number of stems must be > 0");
                    }
                    else if (value < _min)
                    {
                        throw new ArgumentOutOfRangeException("value", "Max number of stems must be >= min number");
                    }
                    ChangeProperty(ref _max, value);
                }
            }

            /// <summary>
            /// The four fields are joined with semicolons using current-culture number formatting.
            /// For example, the output could be 1000;50;2200;2800.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0};{1};{2};{3}", _alfa, _beta, _min, _max);
            }
        }

        #endregion
    }
}
