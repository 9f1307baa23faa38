/*
 * Holds the editable settings of a soil carbon model: Q-model parameters, carbon emission factors
 * for ditched and unditched peat, the initial peat carbon stock, the number of spin-up years, and
 * half-lives and allocation shares for harvested wood products. Every public setter goes through
 * ChangeProperty with its own property name, and the attributes group, order and describe the
 * properties for a property grid. GetCarbonEmissionInPeatCoefficients picks one coefficient set
 * from the ditched or unditched collection by climate zone. Clone makes a memberwise copy and then
 * gives it its own copies of the nested settings objects, so edits to the copy do not reach the
 * original. QModelAlfaSettings, nested here, holds a pine and spruce pair with its own
 * serialization.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
    [TypeConverter(typeof(PropertySorter))]
    [ControlTable(Category = ControlCategoryType.ControlCategory)]
    [Description("Carbon")]
    public class SoilModelControlTable : ControlTable, ICloneable
    {
        /// <summary>
        /// The leading numbers make the alphabetical category sort show the three groups in this
        /// order.
        /// </summary>
        private const String _QMODEL_CATEGORY = "1. Q-model";
        private const String _EMISSIONFACTOR_CATEGORY = "2. Carbon emission factors from peat";
        private const string CATEGORY_HARVESTED_WOOD_PRODUCTS = "3. Harvested wood products settings";

        private double _z;
        private Int32 _tMaxB;
        private Int32 _tMaxS;
        private double? _css;
        private double? _alfa0;
        private QModelAlfaSettings _alfaF;
        private QModelAlfaSettings _alfaN;
        private QModelAlfaSettings _alfaW;

        private double _initialCarbonStockPeat;
        /// <summary>
        /// The constructor does not assign either peat collection, so both stay null until a caller
        /// sets them; GetCarbonEmissionInPeatCoefficients needs the matching collection to be set.
        /// </summary>
        private CarbonEmissionInPeatCoefficientsCollection _ditchedPeatCo2CPerHaSettings;
        private CarbonEmissionInPeatCoefficientsCollection _unditchedPeatCo2PerHaSettings;
        private int _numberSpinupYears;
        /// <summary>
        /// These two fields have no access modifier, so they are private like the others.
        /// </summary>
        HwpHalflifeSettings _hwpHalflifeSettings;
        HwpFlowSettings _hwpFlowSettings;

        public SoilModelControlTable()
        {
            // Most scalar defaults are written straight to the fields and match the DefaultValue
            // attributes on their properties; the three alfa pairs below go through their setters
            // instead.
            _z = 1.1905;
            _tMaxB = 13;
            _tMaxS = 60;
            this.AlfaF = new QModelAlfaSettings(1.614, 1.614);
            this.AlfaN = new QModelAlfaSettings(2.455, 1.351);
            this.AlfaW = new QModelAlfaSettings(1.895, 1.26);

            _initialCarbonStockPeat = 896;
            _numberSpinupYears = 100;
            // The two wood product settings are always assigned here, which Clone relies on when
            // it copies them without a null test.
            HarvestedWoodProductsHalflifeSettings =
                new HwpHalflifeSettings(
                    halflifeSawnWood: 35.0,
                    halflifeWoodBasedPanels: 25.0,
                    halflifeWoodPulp: 2.0);
            // The default shares add up to 0.947 (0.49 + 0.017 + 0.44), and nothing in this class
            // requires the three to total 1.
            HarvestedWoodProductsFlowSettings = new HwpFlowSettings(
                flowSawnWood: 0.49,
                flowWoodBasedPanels: 0.017,
                flowWoodPulp: 0.44);
        }

        [Category(_QMODEL_CATEGORY)]
        [DefaultValue(100)]
        [DisplayName("Number of years to run a spin-up")]
        [Description("If > 0 a spinup is used to create carbon and nitrogen storage in the initial state (period 0).")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("yrs")]
        public int NumberSpinupYears
        {
            get { return _numberSpinupYears; }
            set
            {
                // Negative values are dropped with no error and leave the old value in place; for
                // example, setting -5 when the value is 100 keeps 100. Zero is accepted.
                if (value >= 0)
                {
                    this.ChangeProperty(ref _numberSpinupYears, value, "NumberSpinupYears");
                }
            }
        }

        [Category(_QMODEL_CATEGORY)]
        [DefaultValue(null)]
        [PropertyOrder(10)]
        [Description("Alfa0 variable for q-model. If left empty model will calculate value.")]
        public double? Alfa0
        {
            get { return _alfa0; }
            set { ChangeProperty(ref _alfa0, value, "Alfa0"); }
        }

        [Category(_QMODEL_CATEGORY)]
        [ObjectDefaultValues(typeof(QModelAlfaSettings), 1.614, 1.614)]
        [PropertyOrder(20)]
        [Description("Variable alfaF for pine and spruce")]
        public QModelAlfaSettings AlfaF
        {
            get { return _alfaF; }
            set { ChangeProperty(ref _alfaF, value, "AlfaF"); }
        }

        [Category(_QMODEL_CATEGORY)]
        [ObjectDefaultValues(typeof(QModelAlfaSettings), 2.455, 1.351)]
        [PropertyOrder(30)]
        [Description("Variable alfaN for pine and spruce")]
        public QModelAlfaSettings AlfaN
        {
            get { return _alfaN; }
            set { ChangeProperty(ref _alfaN, value, "AlfaN"); }
        }

        [Category(_QMODEL_CATEGORY)]
        [ObjectDefaultValues(typeof(QModelAlfaSettings), 1.895, 1.26)]
        [PropertyOrder(40)]
        [Description("Variable alfaW for pine and spruce")]
        public QModelAlfaSettings AlfaW
        {
            get { return _alfaW; }
            set { ChangeProperty(ref _alfaW, value, "AlfaW"); }
        }

        [Category(_QMODEL_CATEGORY)]
        [DefaultValue(null)]
        [PropertyOrder(50)]
        [Description("Css variable for q-model. If left empty model will calculate value.")]
        public double? Css
        {
            get { return _css; }
            set { ChangeProperty(ref _css, value, "Css"); }
        }

        [Category(_QMODEL_CATEGORY)]
        [DefaultValue(13)]
        [PropertyOrder(60)]
        public Int32 TmaxB
        {
            get { return _tMaxB; }
            set { ChangeProperty(ref _tMaxB, value, "TmaxB"); }
        }

        [Category(_QMODEL_CATEGORY)]
        [DefaultValue(60)]
        [PropertyOrder(70)]
        public Int32 TmaxS
        {
            get { return _tMaxS; }
            set { ChangeProperty(ref _tMaxS, value, "TmaxS"); }
        }

        [Category(_QMODEL_CATEGORY)]
        [DefaultValue(1.1905)]
        [PropertyOrder(80)]
        public double Z
        {
            get { return _z; }
            set { ChangeProperty(ref _z, value, "Z"); }
        }

        [Category(_EMISSIONFACTOR_CATEGORY)]
        [DisplayName("Initial Carbon Stock in Peat")]
        [DefaultValue(896.0)]
        [PropertyOrder(90)]
        public double InitialCarbonStockPeat
        {
            get { return _initialCarbonStockPeat; }
            set { ChangeProperty(ref _initialCarbonStockPeat, value, "InitialCarbonStockPeat"); }
        }

        /// <summary>
        /// Returns the boreal or temperate coefficients of the ditched collection when ditched is
        /// true, and of the unditched collection otherwise. For example, ditched = false with
        /// ClimateZone.Temperate returns
        /// UnditchedPeatCO2CperHaSettings.TemperateClimateZoneCoefficients.
        /// </summary>
        public CarbonEmissionInPeatCoefficients GetCarbonEmissionInPeatCoefficients(bool ditched,
            ClimateZone climateZone)
        {
            if (ditched)
            {
                switch (climateZone)
                {
                    case ClimateZone.Boreal:
                        return DitchedPeatCO2CperHaSettings.BorealClimateZoneCoefficients;
                    case ClimateZone.Temperate:
                        return DitchedPeatCO2CperHaSettings.TemperateClimateZoneCoefficients;
                    default:
                        // Any other zone value raises ArgumentOutOfRangeException with the
                        // parameter name "ClimateZone" and the bad value attached.
                        throw new ArgumentOutOfRangeException("ClimateZone", climateZone, null);
                }
            }

            // Reached only when ditched is false, since every path through the ditched branch
            // returns or throws.
            switch (climateZone)
            {
                case ClimateZone.Boreal:
                    return UnditchedPeatCO2CperHaSettings.BorealClimateZoneCoefficients;
                case ClimateZone.Temperate:
                    return UnditchedPeatCO2CperHaSettings.TemperateClimateZoneCoefficients;
                default:
                    throw new ArgumentOutOfRangeException("ClimateZone", climateZone, null);
            }
        }

        /// <summary>
        /// The ObjectDefaultValues attributes on the two peat properties repeat these numbers as
        /// literals, so a change to a constant here does not change those attributes.
        /// </summary>
        public static class DefaultCarbonEmissionInPeatCoefficients
        {
            public const double DitchedPeatBorealClimateZoneRichSoil = 0.93;
            public const double DitchedPeatBorealClimateZonePoorSoil = 0.25;
            public const double DitchedPeatTemperateClimateZoneRichSoil = 2.60;
            public const double DitchedPeatTemperateClimateZonePoorSoil = 2.60;
            public const double UnditchedPeatBorealClimateZoneRichSoil = 0.0;
            public const double UnditchedPeatBorealClimateZonePoorSoil = 0.0;
            public const double UnditchedPeatTemperateClimateZoneRichSoil = 0.0;
            public const double UnditchedPeatTemperateClimateZonePoorSoil = 0.0;

            /// <summary>
            /// Joins four values with semicolons in this order: boreal rich, boreal poor, temperate
            /// rich, temperate poor. With the default ditched factors this gives
            /// "0.93;0.25;2.6;2.6", with the decimal separator of the current culture.
            /// </summary>
            public static string GetDitchedPeatDisplayName(
                CarbonEmissionInPeatCoefficientsCollection collection)
            {
                return collection.BorealClimateZoneCoefficients.RichSoil.ToString() + ";" +
                       collection.BorealClimateZoneCoefficients.PoorSoil + ";" +
                       collection.TemperateClimateZoneCoefficients.RichSoil + ";" +
                       collection.TemperateClimateZoneCoefficients.PoorSoil;
            }

            /// <summary>
            /// Builds the same string as GetDitchedPeatDisplayName; the two differ only in which
            /// collection a caller passes. The first value here is turned to text by string
            /// concatenation rather than an explicit ToString, which uses the current culture as
            /// well.
            /// </summary>
            public static string GetUnditchedPeatDisplayName(
                CarbonEmissionInPeatCoefficientsCollection collection)
            {
                return collection.BorealClimateZoneCoefficients.RichSoil + ";" +
                       collection.BorealClimateZoneCoefficients.PoorSoil + ";" +
                       collection.TemperateClimateZoneCoefficients.RichSoil + ";" +
                       collection.TemperateClimateZoneCoefficients.PoorSoil;
            }

            /// <summary>
            /// Each of these properties builds a new instance on every read, so a caller can change
            /// the result without affecting later reads. Only this boreal ditched entry uses the
            /// named constants; the other three pass the same numbers as literals.
            /// </summary>
            public static CarbonEmissionInPeatCoefficients DefaultDitchedPeatBorealClimateZone => new CarbonEmissionInPeatCoefficients(ditched: true, climateZone: ClimateZone.Boreal, richSoil: DitchedPeatBorealClimateZoneRichSoil, poorSoil: DitchedPeatBorealClimateZonePoorSoil);
            public static CarbonEmissionInPeatCoefficients DefaultDitchedPeatTemperateClimateZone => new CarbonEmissionInPeatCoefficients(ditched: true, climateZone: ClimateZone.Temperate, richSoil: 2.6, poorSoil: 2.6);
            public static CarbonEmissionInPeatCoefficients DefaultUnditchedPeatBorealClimateZone => new CarbonEmissionInPeatCoefficients(ditched: false, climateZone: ClimateZone.Boreal, richSoil: 0.0, poorSoil: 0.0);
            public static CarbonEmissionInPeatCoefficients DefaultUnditchedPeatTemperateClimateZone => new CarbonEmissionInPeatCoefficients(ditched: false, climateZone: ClimateZone.Temperate, richSoil: 0.0, poorSoil: 0.0);
        }

        [Description("Emission factors from ditched peat")]
        [Category(_EMISSIONFACTOR_CATEGORY)]
        [ObjectDefaultValues(typeof(CarbonEmissionInPeatCoefficientsCollection), true, new double[] { 0.93, 0.25 }, new double[] { 2.6, 2.6 })]
        [PropertyOrder(100)]
        [DisplayName("Emission factors from ditched peat")]
        [TypeConverter(typeof(CarbonEmissionInPeatCoefficientsConverter))]
        public CarbonEmissionInPeatCoefficientsCollection DitchedPeatCO2CperHaSettings
        {
            get { return _ditchedPeatCo2CPerHaSettings; }
            set { ChangeProperty(ref _ditchedPeatCo2CPerHaSettings, value, "DitchedPeatCO2CperHaSettings"); }
        }

        [Description("Emission factors from unditched peat")]
        [Category(_EMISSIONFACTOR_CATEGORY)]
        [ObjectDefaultValues(typeof(CarbonEmissionInPeatCoefficientsCollection), false, new double[] { 0.0, 0.0 }, new double[] { 0.0, 0.0 })]
        [PropertyOrder(101)]
        [DisplayName("Emission factors from unditched peat")]
        [TypeConverter(typeof(CarbonEmissionInPeatCoefficientsConverter))]
        public CarbonEmissionInPeatCoefficientsCollection UnditchedPeatCO2CperHaSettings
        {
            get { return _unditchedPeatCo2PerHaSettings; }
            set { ChangeProperty(ref _unditchedPeatCo2PerHaSettings, value, "UnditchedPeatCO2CperHaSettings"); }
        }

        [Description("Half-life for wood products, years")]
        [Category(CATEGORY_HARVESTED_WOOD_PRODUCTS)]
        [ObjectDefaultValues(typeof(HwpHalflifeSettings), 35.0, 25.0, 2.0)]
        [DisplayName("Harvested Wood Products Half-life")]
        [PropertyOrder(41)]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("yrs")]
        public HwpHalflifeSettings HarvestedWoodProductsHalflifeSettings
        {
            get => _hwpHalflifeSettings;
            set => ChangeProperty(ref _hwpHalflifeSettings, value, nameof(HarvestedWoodProductsHalflifeSettings));
        }

        [Description("The proportions of timber and wood pulp that goes to the different wood products.")]
        [Category(CATEGORY_HARVESTED_WOOD_PRODUCTS)]
        [ObjectDefaultValues(typeof(HwpFlowSettings), 0.49, 0.017, 0.44)]
        [DisplayName("Harvested Wood Products Allocation")]
        [PropertyOrder(42)]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("%")]
        public HwpFlowSettings HarvestedWoodProductsFlowSettings
        {
            get => _hwpFlowSettings;
            set => ChangeProperty(ref _hwpFlowSettings, value, nameof(HarvestedWoodProductsFlowSettings));
        }

        public SoilModelControlTable Clone()
        {
            // MemberwiseClone alone would leave the copy sharing every nested settings object with
            // this table, so each one is replaced below.
            SoilModelControlTable outObj = (SoilModelControlTable)MemberwiseClone();

            // The alfa pairs and peat collections are cloned only when present, so a null stays
            // null in the copy. The assignments go through the copy's setters, so ChangeProperty
            // runs on the copy.
            if (_alfaF != null) { outObj.AlfaF = _alfaF.Clone(); }
            if (_alfaN != null) { outObj.AlfaN = _alfaN.Clone(); }
            if (_alfaW != null) { outObj.AlfaW = _alfaW.Clone(); }
            if (_ditchedPeatCo2CPerHaSettings != null) { outObj.DitchedPeatCO2CperHaSettings = _ditchedPeatCo2CPerHaSettings.Clone(); }
            if (_unditchedPeatCo2PerHaSettings != null) { outObj.UnditchedPeatCO2CperHaSettings = _unditchedPeatCo2PerHaSettings.Clone(); }
            // These two are cloned without a null test, so Clone throws if either has been set to
            // null.
            outObj.HarvestedWoodProductsHalflifeSettings = _hwpHalflifeSettings.Clone();
            outObj.HarvestedWoodProductsFlowSettings = _hwpFlowSettings.Clone();
            return outObj;
        }

        object ICloneable.Clone() { return Clone(); }
        /// <summary>
        /// Tells the ControlTable base that 1 is the latest version of this table.
        /// </summary>
        public override Int32 GetLatestVersion() { return 1; }

        /// <summary>
        /// Holds one model coefficient for pine and one for spruce. It is written and read through
        /// ISerializable under the keys "_pine" and "_spruce".
        /// </summary>
        [Serializable]
        [TypeConverter(typeof(DefaultValueObjectConverter))]
        public class QModelAlfaSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private Double _pine;
            private Double _spruce;

            public QModelAlfaSettings(Double pine, Double spruce)
            {
                _pine = pine;
                _spruce = spruce;
            }

            //Serializable
            protected QModelAlfaSettings(SerializationInfo info, StreamingContext context)
            {
                // With a null info both coefficients stay at zero.
                if (info != null)
                {
                    // The key strings must match those written by GetObjectData; renaming either
                    // one stops older serialized data from being read.
                    _pine = (Double)info.GetValue("_pine", typeof(Double));
                    _spruce = (Double)info.GetValue("_spruce", typeof(Double));
                }
            }

            #region Public Properties
            [Description("Coefficient for pine")]
            public virtual Double Pine
            {
                get { return _pine; }
                set { this.ChangeProperty(ref _pine, value, "Pine"); }
            }

            [Description("Coefficient for spruce")]
            public virtual Double Spruce
            {
                get { return _spruce; }
                set { this.ChangeProperty(ref _spruce, value, "Spruce"); }
            }
            #endregion

            #region Overrides
            /// <summary>
            /// Writes the pair as "pine;spruce", for example "1.614;1.614" for the default AlfaF,
            /// with the decimal separator of the current culture.
            /// </summary>
            public override String ToString()
            {
                return String.Format("{0};{1}",
                    _pine.ToString(),
                    _spruce.ToString());
            }

            public override Boolean Equals(Object obj)
            {
                // Null and any object that is not a QModelAlfaSettings compare unequal. Otherwise
                // both coefficients must match exactly, read through the other object's virtual
                // Pine and Spruce properties.
                if (!(obj is QModelAlfaSettings)) { return false; }
                else return _pine.Equals(((QModelAlfaSettings)obj).Pine) &&
                        _spruce.Equals(((QModelAlfaSettings)obj).Spruce);
            }

            public override Int32 GetHashCode()
            {
                return base.GetHashCode();
            }
            #endregion

            #region ICloneable
            public QModelAlfaSettings Clone()
            {
                // MemberwiseClone also copies any event handler fields, so the copy then has
                // ClearEventHandlers called on it, and only the original keeps its subscribers.
                QModelAlfaSettings outObj = (QModelAlfaSettings)this.MemberwiseClone();
                outObj.ClearEventHandlers();
                return outObj;
            }

            Object ICloneable.Clone() { return Clone(); }
            #endregion

            #region ISerializable
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // A null info writes nothing and does not throw.
                if (info != null)
                {
                    info.AddValue("_pine", _pine, typeof(Double));
                    info.AddValue("_spruce", _spruce, typeof(Double));
                }
            }
            #endregion
        }
    }
}
