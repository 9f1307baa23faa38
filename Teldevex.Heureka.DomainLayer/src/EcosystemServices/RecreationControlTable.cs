using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.ComponentModel;

using Teldevex.Heureka.DomainLayer.Forest;
namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    /// <summary>
    /// Control table for the recreation model.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    [ControlTable(Category = ControlCategoryType.ControlCategory)]
    [Description("Recreation")]
    [HelpPage("ControlTable_Recreation")]
    public class RecreationControlTable : Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlTable, ICloneable
    {
        /// <summary>
        /// The numeric prefixes make the property grid sort the categories as dead wood, soil
        /// damage, then shrub models.
        /// </summary>
        private const string CATEGORY_SOIL_DAMAGE = "2. Soil damage";
        private const string CATEGORY_CATEGORY_LIMITS = "1. Dead wood category settings";
        private const string CATEGORY_SHRUB_MODELS = "3. Shrub models settings";
        /// <summary>
        /// Starts true to match the DefaultValue(true) on IgnoreDeadWood, so a new table hides the
        /// dead wood limits until the user turns them on.
        /// </summary>
        private bool _ignoreDeadWood = true;
        private bool _cautiousDrivingToReduceSoilDamages;
        private bool _excludeSoilDamageVariable;
        /// <summary>
        /// Defaults to 0 here although DefaultValue says 10, so a new instance does not hold the
        /// value the grid treats as default.
        /// </summary>
        private int _soilDamageCost;
        private SoilDamageRecoveryCoefficients _soilDamageRecoveryCoefficients;
        private DeadWoodCategoryLimits _deadWoodStandingLimits;
        private DeadWoodCategoryLimits _deadWoodLyingLimits;
        private BilberryModelType _bilberryModel;
        private CowberryModelType _cowberryModel;
        private HeatherModelType _heatherModel;
        /// <summary>
        /// Set to true to remove soil damage variable in the recreation model.
        /// </summary>
        [Description("Set to true to exclude soil damage variable from recreation model ")]
        [Category(CATEGORY_SOIL_DAMAGE)]
        [DefaultValue(false)]
        [DisplayName("Exclude Soil Damage Variable")]
        [PropertyOrder(11)]
        public bool ExcludeSoilDamageVariable
        {
            get { return _excludeSoilDamageVariable; }
            set { ChangeProperty(ref _excludeSoilDamageVariable, value, "ExcludeSoilDamageVariable"); }
        }

        /// <summary>
        /// Soil damage recovery coefficents.
        /// </summary>
        /// <remarks>RemaingDamage(t) = Damage(0)/exp(-C*t) Remark: *)t = year, 
        /// *)t0 = operation year, *)C = coefficient and *)Damage(t0) = Damage caused by the operation at time t0
        /// </remarks>
        [Description("Soil damage recovery coefficents used in \n\r" +
          "RemaingDamage(t) = Damage(0)/exp(-C*t) \n\r" +
          "   where \n\r" +
          "   t = year, \n\r" +
          "   t0 = operation year, \n\r" +
          "   C = coefficient, and\n\r" +
          "   Damage(t0) = Damage caused by the operation at time t0 ")]
        [Category(CATEGORY_SOIL_DAMAGE)]
        [ObjectDefaultValuesAttribute(typeof(SoilDamageRecoveryCoefficients),
            -0.1 /*Moraine*/, -0.2 /*Silt*/, -0.23 /*Clay*/, -0.3 /*Till*/)]
        [DisplayName("Soil Damage Recovery Coefficients")]
        [PropertyOrder(12)]
        public SoilDamageRecoveryCoefficients SoilDamageRecoveryCoefficients
        {
            get { return _soilDamageRecoveryCoefficients; }
            // The remarks describe per-soil decay coefficients; the defaults are negative (-0.1 to
            // -0.3) and are set in the constructor to the same values as ObjectDefaultValues.
            set { ChangeProperty(ref _soilDamageRecoveryCoefficients, value, "SoilDamageRecoveryCoefficients"); }        }

        /// <summary>
        /// Cautious driving to reduce soil damages
        /// </summary>
        /// <remarks>
        /// If the machine operator endeavours to minimize soil damages by more cautious driving, in order to reduce the impact on recreation 
        /// values, an implicit additional cost can be assumed. This will have a positiv effect on the recreation index calculated.        
        /// </remarks>
        [Description("If the machine operator endeavours to minimize soil damages by more cautious driving, in order to reduce the impact " +
          "on recreation values, an implicit additional cost can be assumed. This will have a positiv effect on the recreation index calculated. " +
          "If set to false, no extra cost will be added, but the recreation index will be penalized.")]
        [Category(CATEGORY_SOIL_DAMAGE)]
        [DefaultValue(false)]
        [DisplayName("Cautious Driving")]
        [PropertyOrder(20)]
        public bool AvoidSoilDamage
        {
            get { return _cautiousDrivingToReduceSoilDamages; }
            set { ChangeProperty(ref _cautiousDrivingToReduceSoilDamages, value, "AvoidSoilDamage"); }
        }


        /// <summary>
        /// Cost for reducing soil damages. Only used if AvoidSoilDamage is set to true.
        /// </summary>
        [Description("Cost for reducing soil damage (SEK/m3sk). Only calculated if Reduce Soil Damage is set to True")]
        [Category(CATEGORY_SOIL_DAMAGE)]
        [DefaultValue(10)]
        [DisplayName("Cost for Soil Damage Minimization")]
        [PropertyOrder(21)]
        [TypeConverter(typeof(Teldevex.Heureka.DomainLayer.Forest.UnitTypeConverter))]
        [Unit("SEK/m3sk")]
        public int SoilDamageCost
        {
            get { return _soilDamageCost; }
            set { ChangeProperty(ref _soilDamageCost, value, "SoilDamageCost"); }
        }

        /// <summary>
        /// Ignore dead wood component in the recreation model.
        /// </summary>
        [Description("Exclude dead wood component from recreation model")]
        [Category(CATEGORY_CATEGORY_LIMITS)]
        [DefaultValue(true)]
        [DisplayName("Exclude Dead Wood")]
        [PropertyOrder(30)]
        public bool IgnoreDeadWood
        {
            get { return _ignoreDeadWood; }
            set { ChangeProperty(ref _ignoreDeadWood, value, "IgnoreDeadWood"); }
        }

        /// <summary>
        /// Borders for differnet ocurrence classes for standing dead trees.
        /// </summary>
        [Description("Definition of occurrence classes (none, low, high) for standing dead trees, m3sk")]
        [Category(CATEGORY_CATEGORY_LIMITS)]
        [ObjectDefaultValues(typeof(DeadWoodCategoryLimits), 1.0, 5.0, 15.0)]
        [DisplayName("Dead Tree Classes")]
        [PropertyOrder(31)]
        [TypeConverter(typeof(Teldevex.Heureka.DomainLayer.Forest.UnitTypeConverter))]
        [Unit("m3sk")]
        public DeadWoodCategoryLimits LimitsDeadWoodStanding
        {
            get { return _deadWoodStandingLimits; }
            set { ChangeProperty(ref _deadWoodStandingLimits, value, "LimitsDeadWoodStanding"); }
        }

        /// <summary>
        /// Borders for differnet ocurrence classes for dead trees on the ground.
        /// </summary>
        [Description("Definition of occurrence classes (none, low, high) for dead wood on the ground, m3sk")]
        [Category(CATEGORY_CATEGORY_LIMITS)]
        [ObjectDefaultValues(typeof(DeadWoodCategoryLimits), 1.0, 5.0, 15.0)]
        [DisplayName("Dead Wood Classes")]
        [PropertyOrder(32)]
        [TypeConverter(typeof(Teldevex.Heureka.DomainLayer.Forest.UnitTypeConverter))]
        [Unit("m3sk")]
        public DeadWoodCategoryLimits LimitsDeadWoodLying
        {
            get { return _deadWoodLyingLimits; }
            set { ChangeProperty(ref _deadWoodLyingLimits, value, "LimitsDeadWoodLying"); }
        }

        /// <summary>
        /// Model used to calculate bilberry cover.
        /// </summary>
        [Description("Select a model to calculate Bilberry cover with.")]
        [Category(CATEGORY_SHRUB_MODELS)]
        [DefaultValue(BilberryModelType.Bohlin)]
        [DisplayName("Bilberry Model")]
        [PropertyOrder(50)]
        public BilberryModelType BilberryModel
        {
            get { return _bilberryModel; }
            set { ChangeProperty(ref _bilberryModel, value, "BilberryModel"); }
        }

        /// <summary>
        /// Model used to calculate cowberry cover.
        /// </summary>
        [Description("Select a model to calculate Cowberry cover with.")]
        [Category(CATEGORY_SHRUB_MODELS)]
        [DefaultValue(CowberryModelType.Bohlin)]
        [DisplayName("Cowberry Model")]
        [PropertyOrder(50)]
        public CowberryModelType CowberryModel
        {
            get { return _cowberryModel; }
            set { ChangeProperty(ref _cowberryModel, value, "CowberryModel"); }
        }

        /// <summary>
        /// Model used to calculate heather cover.
        /// </summary>
        [Description("Select a model to calculate Heather cover with.")]
        [Category(CATEGORY_SHRUB_MODELS)]
        [DefaultValue(HeatherModelType.Hedwall)]
        [DisplayName("Heather Model")]
        [PropertyOrder(50)]
        public HeatherModelType HeatherModel
        {
            get { return _heatherModel; }
            set { ChangeProperty(ref _heatherModel, value, "HeatherModel"); }
        }

        #region Construction
        /// <summary>
        /// Class constructor
        /// </summary>
        public RecreationControlTable()
        {
            //Init objects
            LimitsDeadWoodStanding = new DeadWoodCategoryLimits(1, 5, 15);
            // Standing and lying limits get separate instances with the same defaults, so editing
            // one never changes the other.
            LimitsDeadWoodLying = new DeadWoodCategoryLimits(1, 5, 15);
            // Coefficient order is Moraine, Silt, Clay, Till, matching the ObjectDefaultValues
            // attribute above; change both together.
            SoilDamageRecoveryCoefficients = new SoilDamageRecoveryCoefficients(-0.1 /*Moraine*/, -0.2 /*Silt*/, -0.23 /*Clay*/, -0.3 /*Till*/);
        }
        #endregion

        /// <summary>
        /// Stenard Cloning Using MemberwiseClone
        /// Note that the DeadWoodCategoryLimits is cloned also (deep cloning).
        /// Note that event handlers are not cloned.
        /// </summary>
        /// <returns>A clone.</returns>
        public RecreationControlTable Clone()
        {
            // MemberwiseClone shares the reference-type settings with the original, so the three
            // objects below are replaced with their own clones.
            RecreationControlTable clone = (RecreationControlTable)MemberwiseClone();

            // Clear event handlers
            clone.ClearEventHandlers();

            //Set references
            clone.LimitsDeadWoodStanding = _deadWoodStandingLimits.Clone();
            // These calls assume the limits and coefficients are not null; the constructor sets
            // them, but a setter given null makes Clone throw.
            clone.LimitsDeadWoodLying = _deadWoodLyingLimits.Clone();
            clone.SoilDamageRecoveryCoefficients = _soilDamageRecoveryCoefficients.Clone();

            return clone;
        }

        /// <summary>
        /// The hidden set follows the current switches: recovery coefficients when soil damage is
        /// excluded, the cost when cautious driving is off, and both dead wood limits when dead
        /// wood is ignored.
        /// </summary>
        protected override IList<String> GetPropertyNamesToHide()
        {
            List<string> propNames = new List<string>(base.GetPropertyNamesToHide());
            if (_excludeSoilDamageVariable)
            {
                propNames.Add("SoilDamageRecoveryCoefficients");
            }

            // The cost only applies when cautious driving is on, so it is hidden otherwise.
            if (!_cautiousDrivingToReduceSoilDamages)
            {
                propNames.Add("SoilDamageCost");
            }

            if (_ignoreDeadWood)
            {
                propNames.Add("LimitsDeadWoodStanding");
                propNames.Add("LimitsDeadWoodLying");
            }

            //Return hidden properties
            if (propNames.Count > 0)
            {
                // Returns the base entries plus any added here as a new array.
                return propNames.ToArray();
            }
            // Reached only when neither the base nor any switch hides a property.
            return base.GetPropertyNamesToHide();
        }

        /// <summary>
        /// Get the latest version for the Recreation Control Table
        /// </summary>
        /// <returns>GetLatestVersion</returns>
        public override int GetLatestVersion()
        {
            // Version number of this table's layout; raise it when the persisted properties
            // change.
            return 1;
        }


        #region ICloneable members
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
