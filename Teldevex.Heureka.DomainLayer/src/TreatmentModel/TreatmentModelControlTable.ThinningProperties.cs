/*
 * Holds the thinning, young stand thinning, understorey cleaning, selection felling and final
 * felling settings of the treatment model control table, each exposed as a property that a
 * property grid can show. Attributes supply the grid order, the category, the display text, the
 * unit and the declared defaults, and some properties also get a dialog editor. Getters return
 * backing fields. Setters check ranges where limits apply, throwing ArgumentOutOfRangeException,
 * and then pass the field by reference, the new value and the property's own name to
 * ChangeProperty. ChangeProperty, not the setter, performs the assignment.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.Design;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Controls the treatment model, that is how thinning, final felling etc is done
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    [System.ComponentModel.DescriptionAttribute("Treatment Model")]
    [HelpPage("ControlTable_Treatment_Model", HelpPageType.Help)]
    [ControlTable(ExcludeInRegwise = true, AddAutomatically = true, Category = ControlCategoryType.ControlCategory)]
    public partial class TreatmentModelControlTable : ControlTable, ICloneable
    {
        #region Properties
        #region Thinning
        #region thinning guides
        /// <summary>
        /// The coefficients to calculate the thinning guide. Basal area of high thinning is calculated as a polynomial function containing age. Different coefficients are provided for different species and SIS (Site Index Scale)
        /// </summary>
        [PropertyOrder(20)]
        [Description("Thinning guide function coefficients ")]
        [Editor(typeof(HuginThinningGuideSettingsEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        [ObjectDefaultValues(typeof(HuginThinningGuideSettings))]
        [System.ComponentModel.DisplayName("Thinning Guide Hugin Settings")]
        [Category("04.1 Thinning")]
        public HuginThinningGuideSettings ThinningGuideCoefficients
        {
            get { return _basalAreaCalculatorSettings; }
            // The setter does no checking of its own. It hands the field by reference, the value
            // and the property name to ChangeProperty. The name string is written out by hand, so
            // it has to be kept in step if the property is renamed.
            set
            {
                ChangeProperty<HuginThinningGuideSettings>(ref _basalAreaCalculatorSettings, value, "ThinningGuideCoefficients");
            }
        }


        /// <summary>
        /// The coefficients to calculate a polynomia thinning guide. Proportion basal area of high thinning is calculated as a polynomial function containing age and pine proportion. Different coefficients are provided for lowest degree of thinning (-100%), highest degree of thinning (100%) and strong thinning (Uppsala specific) H100 &lt;=15m
        /// </summary>
        [PropertyOrder(30)]
        [Description("Polynomial thinning guide function coefficients")]
        [Editor(typeof(PolynomialThinningGuideSettingsEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        [ObjectDefaultValues(typeof(PolynomialThinningGuideSettings))]
        [System.ComponentModel.DisplayName("Thinning Guide Polynomial Settings")]
        [Category("04.1 Thinning")]
        public PolynomialThinningGuideSettings ThinningGuideCoefficientsPolynomial
        {
            get { return _basalAreaCalculatorSettingsPolynomial; }
            set
            {
                ChangeProperty<PolynomialThinningGuideSettings>(ref _basalAreaCalculatorSettingsPolynomial, value, "ThinningGuideCoefficientsPolynomial");
            }
        }


        /// <summary>
        /// The coefficient set for the stem density thinning guide. As with the other guide
        /// settings, it is edited through its own dialog editor paired with
        /// OpenDialogTypeConverter, and its default object is built from the settings type through
        /// ObjectDefaultValues.
        /// </summary>
        [PropertyOrder(30)]
        [Description("Stem density thinning guide function coefficients")]
        [Editor(typeof(StemDensityThinningGuideSettingsEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        [ObjectDefaultValues(typeof(StemDensityThinningGuideSettings))]
        [System.ComponentModel.DisplayName("Thinning Guide Stem Density Settings")]
        [Category("04.1 Thinning")]
        public StemDensityThinningGuideSettings ThinningGuideCoefficientsStemDensity
        {
            get { return _stemDensityCalculatorSettings; }
            set
            {
                ChangeProperty<StemDensityThinningGuideSettings>(ref _stemDensityCalculatorSettings, value, "ThinningGuideCoefficientsStemDensity");
            }
        }



        /// <summary>
        /// The coefficients for the logarithmic (Ingvar) basal area guide. The two version
        /// properties that follow choose which variant of this guide applies to each group of
        /// species.
        /// </summary>
        [PropertyOrder(31)]
        [Description("Logarithmic thinning guide function coefficients (parameters based on Pritanex/Ingvar")]
        [Editor(typeof(IngvarThinningGuideSettingsEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        [ObjectDefaultValues(typeof(IngvarThinningGuideSettings))]
        [System.ComponentModel.DisplayName("Thinning Guide Logarithmic Settings")]
        [Category("04.1 Thinning")]
        public IngvarThinningGuideSettings ThinningGuideCoefficientsIngvar
        {
            get { return _basalAreaCalculatorSettingsIngvar; }
            set
            {
                ChangeProperty<IngvarThinningGuideSettings>(ref _basalAreaCalculatorSettingsIngvar, value, "ThinningGuideCoefficientsIngvar");
            }
        }

        /// <summary>
        /// Chooses the Ingvar guide version for pine, larch and contorta, as the display name
        /// states. The declared default is Basic. The value is an enum, so it needs no range check
        /// before it reaches ChangeProperty.
        /// </summary>
        [PropertyOrder(32)]
        [Description("Version of Ingvar thinning guide for spruce")]
        [DefaultValue(typeof(IngvarThinningGuideVersion), "Basic")]
        [System.ComponentModel.DisplayName("Ingvar Version for Pine, Larch and Contorta")]
        [Category("04.1 Thinning")]
        public IngvarThinningGuideVersion IngvarThinningGuideVersionPine
        {
            get { return _ingvarThinningGuideVersionSpruce; }
            set
            {
                ChangeProperty<IngvarThinningGuideVersion>(ref _ingvarThinningGuideVersionSpruce, value, "IngvarThinningGuideVersionPine");
            }
        }


        /// <summary>
        /// The Ingvar version for spruce and for every species outside pine, larch and contorta.
        /// Its declared default is MinusTenPercent, so with the declared defaults the two species
        /// groups use different guide versions.
        /// </summary>
        [PropertyOrder(33)]
        [Description("Version of Ingvar thinning guide for spruce and other species than pine, larch and contorta")]
        [DefaultValue(typeof(IngvarThinningGuideVersion), "MinusTenPercent")]
        [System.ComponentModel.DisplayName("Ingvar Version for Spruce ")]
        [Category("04.1 Thinning")]
        public IngvarThinningGuideVersion IngvarThinningGuideVersionSpruce
        {
            get { return _ingvarThinningGuideVersionPine; }
            set
            {
                ChangeProperty<IngvarThinningGuideVersion>(ref _ingvarThinningGuideVersionPine, value, "IngvarThinningGuideVersionSpruce");
            }
        }
 

        /// <summary>
        /// Hidden from the grid by Browsable(false), so it can only be set from code or from stored
        /// settings. The setter still passes the value through ChangeProperty under its own name.
        /// </summary>
        [PropertyOrder(56)]
        [Description("True: Calculate dominant height from tree list. False: Use function (Elfving) to calculate dominant height from hgv (conifers only) ")]
        [DefaultValue(typeof(bool), "True")]
        [Browsable(false)]
        [System.ComponentModel.DisplayName("Dominant Height From Trees")]
        [Category("04. Thinning or Selection Felling")]
        public bool DominantHeightTypeTrees
        {           
            get
            {
                return false;
            }
            set
            {
                ChangeProperty(ref _dominantHeightTypeTrees, value, "DominantHeightTypeTrees");
            }
        }


        /// <summary>
        /// Sets the species and the minimum volume proportion that a stand needs before thinning or
        /// selection felling applies. The default object is built from the arguments false, Spruce
        /// and 0.0.
        /// </summary>
        [PropertyOrder(57)]
        [Description("Holds settings for a species and a minimum proportion of volume that needs to be present for thinning or selection felling to be applicable")]
        [System.ComponentModel.DisplayName("Species Proportion Threshold")]
        [Category("04. Thinning or Selection Felling")]
        [ObjectDefaultValues(typeof(ThinningSpeciesProportionThreshold), false, SpeciesGroupCode.Spruce, 0.0)]
        public ThinningSpeciesProportionThreshold ThinningSpeciesProportionThreshold
        {
            get
            {
                return _thinSpeciesProportionThreshold;
            }
            set
            {
                ChangeProperty<ThinningSpeciesProportionThreshold>(ref _thinSpeciesProportionThreshold, value, "ThinningSpeciesProportionThreshold");
            }
        }




        /// <summary>
        /// By the formula in the description, a minimum final felling age of 80 years gives a
        /// denominator of 1.1 * 80 = 88. The default of 0.9 then allows a last thinning up to a
        /// mean age of 0.9 * 88 = 79.2 years.
        /// </summary>
        [PropertyOrder(70)]
        [Description("Max relative age for last thinning. Relative age = mean age / (1.1 * Min final felling age (LSA)")]
        [DefaultValue(typeof(double), "0.9")]
        [System.ComponentModel.DisplayName("Max Relative Age")]
        [Category("04.1 Thinning")]
        public double MaxRelativeAgeThinning
        {
            get
            {
                return _maxRelativeAgeThinning;
            }
            set
            {
                // Only negative values are rejected. Zero passes the check and is stored.
                if (value < 0.0)
                    throw new ArgumentOutOfRangeException("Max relative age last thinning must be > 0");

                ChangeProperty(ref _maxRelativeAgeThinning, value, "MaxRelativeAgeThinning");
            }
        }

        /// <summary>
        /// With the default of 10 m, a stand with a dominant height of 9.5 m is not thinned. Zero
        /// is accepted and removes this lower bound, while any negative value throws.
        /// </summary>
        [PropertyOrder(75)]
        [Description("Min dominant height to do thinning. If dominant height is less, thinning is not allowed.")]
        [DefaultValue(typeof(double), "10")]
        [System.ComponentModel.DisplayName("Min Height Thinning")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("m")]
        [Category("04.1 Thinning")]
        public double MinHeightThinning
        {
            get
            {
                return _minHeightThinning;
            }
            set
            {
                if (value < 0.0)
                    throw new ArgumentOutOfRangeException("Min Height Thinning must be >= 0");

                ChangeProperty(ref _minHeightThinning, value, "MinHeightThinning");
            }
        }



        /// <summary>
        /// With the default of 16 m, a stand that has never been thinned and has reached 17 m is
        /// too late for a first thinning. Each of the height setters checks only that its own value
        /// is not negative, and none compares the value with the other height limits.
        /// </summary>
        [PropertyOrder(80)]
        [Description("Max dominant height (m) when applying first thinning. If dominant height is larger and stand is never thinned, than it is too late to start thinning.")]
        [DefaultValue(typeof(double), "16")]
        [System.ComponentModel.DisplayName("Max Height First Thinning")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("m")]
        [Category("04.1 Thinning")]
        public double MaxHeightFirstThinning
        {
            get
            {
                return _maxHeightFirstThinning;
            }
            set
            {
                if (value < 0.0)
                    throw new ArgumentOutOfRangeException("Max Height First Thinning must be > 0");

                ChangeProperty(ref _maxHeightFirstThinning, value, "MaxHeightFirstThinning");
            }
        }

        /// <summary>
        /// This upper limit applies to every thinning, not only the first. With the defaults, a
        /// first thinning is possible between 10 m and 16 m, and later thinnings up to 25 m.
        /// </summary>
        [PropertyOrder(90)]
        [Description("Max dominant height (m) when applying any thinning.")]
        [DefaultValue(typeof(double), "25")]
        [System.ComponentModel.DisplayName("Max Height Any Thinning")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("m")]
        [Category("04.1 Thinning")]
        public double MaxHeightAnyThinning
        {
            get
            {
                return _maxHeightAnyThinning;
            }
            set
            {
                if (value < 0.0)
                    throw new ArgumentOutOfRangeException("Max Height Any Thinning must be > 0");

                ChangeProperty(ref _maxHeightAnyThinning, value, "MaxHeightAnyThinning");
            }
        }

        /// <summary>
        /// The factors scale the upper and lower guide curves for the basal area guides, so a
        /// factor of 0.95 lowers a curve by 5 percent. The default object is built from six values
        /// of 1.0, which leaves every curve unchanged.
        /// </summary>
        [PropertyOrder(93)]
        [Description("Thinning guide reduction factors for upper and lower curve. Applies to basal area guides. Example: 0.95 for upper curve means that upper curve is lowered by 5 percent")]
        [ObjectDefaultValues(typeof(ThinningGuideReductionFactors), 1.0, 1.0, 1.0, 1.0, 1.0, 1.0)]
        [System.ComponentModel.DisplayName("Thinning Guide Reduction Factors")]
        [Category("04.1 Thinning")]
        public ThinningGuideReductionFactors ThinningGuideReductionFactors
        {
            get { return _thinningGuideReductionFactors; }
            set
            {
                ChangeProperty<ThinningGuideReductionFactors>(ref _thinningGuideReductionFactors, value, "ThinningGuideReductionFactors");
            }
        }

        /// <summary>
        /// The thresholds are stems per hectare, with one value per SIS, and are used when the
        /// thinning history is unknown. A stand with 1500 stems/ha measured against a threshold of
        /// 1600 counts as already thinned, while one with 1700 stems/ha does not.
        /// </summary>
        [PropertyOrder(94)]
        [Description("Threshold for when stands of a given SIS is considered previously thinned if thinning history is not available. If stems/ha is lower than given value, stand is assumed to have been thinned")]
        [ObjectDefaultValues(typeof(FirstThinningThresholds), 1600, 1800, 1800)]
        [Unit("stems/ha")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [System.ComponentModel.DisplayName("Previously Thinned Threshold")]
        [Category("04.1 Thinning")]
        public FirstThinningThresholds FirstThinningThresholds
        {
            get { return _firstThinningThresholds; }
            set
            {
                ChangeProperty<FirstThinningThresholds>(ref _firstThinningThresholds, value, "FirstThinningThresholds");
            }
        }


        #endregion thinning guides

        #region young stand thinning

        /// <summary>
        /// Negative values throw and zero is accepted. The default of 0.6 is lower than the 0.9
        /// used for the last ordinary thinning, so a stand has to be relatively younger to qualify
        /// for bio fuel thinning.
        /// </summary>
        [PropertyOrder(10)]
        [Description("Max relative age for a stand to be considered young enough for for bio fuel thinning")]
        [DefaultValue(typeof(double), "0.6")]
        [System.ComponentModel.DisplayName("Max Relative Age ")]
        [Category("04.3 Young Stand Thinning")]
        public double YoungStandMaxRelativeAge
        {
            get
            {
                return _youngStandMaxRelativeAge;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Max Relative Age must be > 0");
                ChangeProperty(ref _youngStandMaxRelativeAge, value, "YoungStandMaxRelativeAge");
            }
        }

        /// <summary>
        /// Measured in years, with a default of 60. Negative values throw and zero is stored as
        /// given.
        /// </summary>
        [PropertyOrder(20)]
        [Description("Max age for a stand to be considered young enough for bio fuel thinning")]
        [DefaultValue(typeof(double), "60")]
        [System.ComponentModel.DisplayName("Max Age")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("yrs")]
        [Category("04.3 Young Stand Thinning")]
        public double YoungStandMaxAge
        {
            get
            {
                return _youngStandMaxAge;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Max Age must be >= 0");
                ChangeProperty(ref _youngStandMaxAge, value, "YoungStandMaxAge");
            }
        }

        /// <summary>
        /// The setter has no range check, so ChangeProperty receives any value. With the defaults,
        /// the young stand height window is 0 m to 15 m.
        /// </summary>
        [PropertyOrder(30)]
        [Description("Minimum height for a stand to be considered young enough for bio fuel thinning")]
        [DefaultValue(typeof(double), "0")]
        [System.ComponentModel.DisplayName("Min Height")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("m")]
        [Category("04.3 Young Stand Thinning")]
        public double YoungStandMinHeight
        {
            get
            {
                return _youngStandMinHeight;
            }
            set
            {
                ChangeProperty(ref _youngStandMinHeight, value, "YoungStandMinHeight");
            }
        }

        /// <summary>
        /// Works with YoungStandMinHeight to bound the height window. No check stops this value
        /// from being set below the minimum height.
        /// </summary>
        [PropertyOrder(40)]
        [Description("Maximum height for a stand to be considered young enough for bio fuel thinning")]
        [DefaultValue(typeof(double), "15")]
        [System.ComponentModel.DisplayName("Max Height")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("m")]
        [Category("04.3 Young Stand Thinning")]
        public double YoungStandMaxHeight
        {
            get
            {
                return _youngStandMaxHeight;
            }
            set
            {
                ChangeProperty(ref _youngStandMaxHeight, value, "YoungStandMaxHeight");
            }
        }

        /// <summary>
        /// The declared default is Ordinary. According to the description, biofuel thinning
        /// replaces this choice once the understorey stem count reaches
        /// UnderstoreyDensityWhenBiofuelThinning.
        /// </summary>
        [PropertyOrder(50)]
        [Description("Type of thinning to be performed in stands young enough for bio fuel thinning.This setting is overridden if biofuel thinning is automatically selected. This occurs if number of understorey trees is larger or equal to parameter 'Understorey Density Trigger Biofuel Thinning'")]
        [DefaultValue(typeof(YoungStandThinningType), "Ordinary")]
        [System.ComponentModel.DisplayName("Thinning Type")]
        [Category("04.3 Young Stand Thinning")]
        public YoungStandThinningType YoungStandThinningType
        {
            get
            {
                return _youngStandThinningType;
            }
            set
            {
                ChangeProperty<YoungStandThinningType>(ref _youngStandThinningType, value, "YoungStandThinningType");
            }
        }

        [PropertyOrder(52)]
        [Description("Understorey stem density when thinning is automatically switched to biofuel thinning (stems/ha). In this case no understorey cleaning will be done. Leave blank or set to av very large number to inactivate.")]
        [DefaultValue(typeof(int?), null)]
        [OldDefaultValue(-1, 1)]
        [System.ComponentModel.DisplayName("Understorey Density Trigger Biofuel Thinning")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("stems/ha")]
        [Category("04.3 Young Stand Thinning")]
        public int?UnderstoreyDensityWhenBiofuelThinning
        {
            get
            {
                return _understoreyDensityWhenBiofuelThinning;
            }
            set
            {
                // Any negative input is normalised to null, which leaves the trigger blank. After
                // that, only zero can still fail. So -1 becomes null, 0 throws, and 1 or more is
                // stored as given.
                if (value <0)
                    value = null;
                if (value != null && value < 1)
                    throw new ArgumentOutOfRangeException("Stem density trigger must be blank or at least 1");
                ChangeProperty<int?>(ref _understoreyDensityWhenBiofuelThinning, value, "UnderstoreyDensityWhenBiofuelThinning");
            }
        }


        #endregion young stand thinning

        #region understorey cleaning
        //basic rule is to remove all needed to get rid of low thinning, but leave 200stems/ha as minimum of standing understorey trees
        //the connection between thinning and understorey removal is to meet stem distribution required by lowthinning
        //default is to remove all understorey trees (upper limit), so the setting will probably never be changed.

        [PropertyOrder(100)]
        [Description("Upper diameter limit for understorey trees in thinnings (cm)." +
            " Trees with dbh lesser than this value will be considered understorey trees (in mature stands, not in plantations)" +
            "Note: Setting this to 0 means that no trees will be considered understorey trees.")]
        [System.ComponentModel.DisplayName("Understorey Max Diameter")]
        [Category("04.1 Thinning")]
        [DefaultValue(typeof(double), "7")]
        [OldDefaultValue(8.0, 3)]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("cm")]
        public double MaxDiameterUnderstorey
        {
            // Trees whose dbh is strictly less than this value count as understorey. With the
            // default of 7 cm, a tree of 6.5 cm qualifies and a tree of 7.0 cm does not, and a
            // value of 0 means no tree qualifies. The setter applies no range check.
            get
            {
                return _maxDiameterUnderstorey;
            }
            set
            {
                ChangeProperty(ref _maxDiameterUnderstorey, value, "MaxDiameterUnderstorey");
            }
        }


        /// <summary>
        /// With the default of 500, a stand holding 400 understorey stems/ha gets no cleaning,
        /// while one holding 500 or more does. The setter stores any integer, including negative
        /// ones.
        /// </summary>
        [PropertyOrder(101)]
        [Description("Minimum understorey stem density required for understory cleaning to be performed (stems/ha)."+
            "If number of understorey stems is less than this parameter, no understorey cleaning will be performed,"+
            "but the harvester cost may increase due to the hindrance of understorey. For example, with 4000 undestorey"+
            " trees, the harvester productivity will decrease with 3 percent ")]
        [System.ComponentModel.DisplayName("Understorey Cleaning Stems Threshold")]
        [Category("04.1 Thinning")]
        [DefaultValue(typeof(int), "500")]
        [OldDefaultValue(800, 3)]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("stems/ha")]
        public int  UnderstoreyCleaningStemsThreshold
        {
            get
            {
                return _understoreyCleaningStemsThreshold;
            }
            set
            {
                ChangeProperty(ref _understoreyCleaningStemsThreshold, value, "UnderstoreyCleaningStemsThreshold");
            }
        }

        /// <summary>
        /// This property is read-only and hidden from the grid, and its getter yields a fixed 1.0,
        /// so neither the grid nor code can change the proportion.
        /// </summary>
        [PropertyOrder(102)]
        [Description("Proportion of understorey stems to remove when and if " +
            "understorey cleaning is performed (%). The program may adjust" +
            " so that parameter 'Min Understorey Stems "+
            "Retained' is not violated. ")]
        [System.ComponentModel.DisplayName("Understorey Proportion Removal")]
        [Category("04.1 Thinning")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        [DefaultValue(typeof(double), "0.9")]
        [Browsable(false)]
        public double ProportionUnderstoreyToRemove
        {
            get
            {
                return 1.0;
            }
        }

        /// <summary>
        /// Negative values throw. With 1000 understorey stems and this minimum at 200, the removal
        /// described above is held to 800 stems, so that 200 remain standing.
        /// </summary>
        [PropertyOrder(102)]
        [Description("Minimum number of understorey trees left when understorey cleaning is done")]
        [System.ComponentModel.DisplayName("Min Understorey Stems Retained")]
        [Category("04.1 Thinning")]
        [DefaultValue(typeof(int), "200")]
        [OldDefaultValue(500, 2)]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("stems")]
        public int MinUnderStoreyStemsRetained
        {
            get
            {
                return _minUnderStoreyStemsRetained;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Value cannot be < 0");
                ChangeProperty(ref _minUnderStoreyStemsRetained, value, "MinUnderStoreyStemsRetained");
            }
        }

        #endregion understorey cleaning

        #region  LOEriksson removal algorithm params

        //Parameters used in the removal algorithm finding thinning distribution
        [PropertyOrder(4)]
        [Description("Minimum fraction of any tree in tree list removed, %. (Must be between 0 and 20).Only used if thinning alogorithm is set to LOEriksson")]
        [DefaultValue(0.0)]
        [System.ComponentModel.DisplayName("UMin")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        [Category("04.1 Thinning")]
        [Browsable(false)]
        public double UMin
        {
            get
            {
                return _uMin;
            }
            set
            {
                // The value is a fraction even though the unit is shown as %. So 0.05 means 5
                // percent and is accepted, while 5 is above 0.2 and throws. Both ends of the
                // range, 0.0 and 0.2, are allowed.
                if (value < 0.0 || value > 0.2)
                    throw new ArgumentOutOfRangeException("Minimum fraction must be between 0% and 20%");
                ChangeProperty(ref _uMin, value, "UMin");
            }
        }

        [PropertyOrder(5)]
        [Description("Maximum fraction of any tree in tree list removed, %. (Must be between 80 and 100). Only used if thinning alogorithm is set to LOEriksson")]
        [DefaultValue(1.0)]
        [System.ComponentModel.DisplayName("UMax")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        [Category("04.1 Thinning")]
        [Browsable(false)]
        public double UMax
        {
            get
            {
                return _uMax;
            }
            set
            {
                // Also a fraction, accepted from 0.8 to 1.0 inclusive. So 0.9 is stored, while
                // 0.75, or 90 entered as a percentage, throws.
                if (value < 0.8 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Maximum fraction must be between 80% and 100%");
                ChangeProperty(ref _uMax, value, "UMax");
            }
        }

        [PropertyOrder(6)]
        [Description("Max error tolerance between desired and actual thinning diameter distribution (%).Only used if thinning alogorithm is set to LOEriksson")]
        [DefaultValue(typeof(double), "0.01")]
        [System.ComponentModel.DisplayName("Tolerance")]
        [Browsable(false)]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        [Category("04.1 Thinning")]
        public double Tolerance
        {
            get
            {
                return _tolerance;
            }
            set
            {
                // A fraction between 0.0 and 1.0 inclusive. The default of 0.01 stands for a 1
                // percent difference between the wanted and the actual diameter distribution.
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException("Max fault tolerance must be between 0% and 100%");
                ChangeProperty(ref _tolerance, value, "Tolerance");
            }
        }
        #endregion LOEriksson removal algorithm params

        /// <summary>
        /// Old version using the algorithm 'selectiveThinByClassLoEriksson'
        /// Only used if SelectionAlgorithm is set to LOEriksson
        /// </summary>
        [PropertyOrder(5)]
        [ObjectDefaultValues(typeof(SelectionControlParameters), 0.0, 0.0, 0.1, 0.0, 0.2)]
        [System.ComponentModel.DisplayName("Selection Felling Algorithm Parameters")]
        [Category("04.2 Selection Felling")]
        [Browsable(false)]
        [Obsolete]
        public SelectionControlParameters SelectionControlParameter {
            // Marked Obsolete and hidden from the grid, but still readable and writable through
            // ChangeProperty. Its default object is built from five values.
            get { return _selectionControlParameters; }
            set {
                ChangeProperty<SelectionControlParameters>(ref _selectionControlParameters, value, "SelectionControlParameter");
            }
        }

        /// <summary>
        /// New version which uses linear formula to set target volume after removal.
        /// Only used if selection felling algorithm is set to linear
        /// </summary>
 
        [PropertyOrder(10)]
        [Description("Coefficents for calculating target volume after harvest = a0 + a1*x + a2*x^2")]
        [ObjectDefaultValues(typeof(SelectionGuideSettings), -33.75, 6.5, 0.1875)]
        [System.ComponentModel.DisplayName("Selection Guide")]
        [Category("04.2 Selection Felling")]
        public SelectionGuideSettings SelectionGuideCoefficients
        {
            // Per the description, the target volume after harvest is a0 + a1*x + a2*x^2. With the
            // default coefficients and x = 20 this is -33.75 + 130 + 75 = 171.25, and with x = 10
            // it is -33.75 + 65 + 18.75 = 50.
            get
            {
                return _selectionGuideCoefficients;
            }
            set
            {
                ChangeProperty<SelectionGuideSettings>(ref _selectionGuideCoefficients, value, "SelectionGuideCoefficients");
            }
        }
        #endregion Thinning Properties

        #region Final felling
        /// <summary>
        /// The mimimum diameter at breast height (1.3m) that trees need to have to be considered for final felling.
        /// </summary>
        [PropertyOrder(10)]
        [Description("Minimum diameter (dbh) in final felling, cm")]
        [DefaultValue(typeof(double), "8")]
        [System.ComponentModel.DisplayName("Min Diameter in Final Felling")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("cm")]
        [Category("05. Final Felling")]
        public double MinDiameterFinalFelling
        {
            // Trees below this dbh are not considered for final felling, so with the default of 8
            // cm a tree of 7.9 cm is left out. The setter applies no range check.
            get
            {
                return _minDiameterFinalFelling;
            }
            set
            {
                ChangeProperty(ref _minDiameterFinalFelling, value, "MinDiameterFinalFelling");
            }
        }

        #endregion Final felling

        #endregion Properties
    }
}
