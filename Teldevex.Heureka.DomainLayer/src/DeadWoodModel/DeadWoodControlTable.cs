/*
 * Holds the dead wood settings of one control table and describes them to a property grid through
 * component-model attributes. The settings cover yearly decomposition rates, the share of
 * mortality stems collected, size and density limits, where initial dead wood comes from, and
 * extra decomposition after final felling. Each setter stores the new value and passes the old and
 * new values to the base class's change notification, so the constructor's assignments notify as
 * well. GetPropertyNamesToHide reads the source, the last inventoried decay class, the two flags
 * and the active project to choose which properties the grid hides. Clone copies the table
 * together with its nested setting objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Drawing.Design;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.UserMortality;
using Teldevex.Heureka.DomainLayer.UserMortality.UI;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.DeadWoodModel
{
    /// <summary>
    /// Implements ICloneable by forwarding to the typed Clone at the end. The ControlTable
    /// attribute places it under ControlCategoryType.ControlCategory, the same category type that
    /// isWithinDefaultCC looks up.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    [ControlTable(Category = ControlCategoryType.ControlCategory)]
    [Description("Dead wood"), HelpPage("ControlTable_Dead_wood")]
    public class DeadWoodControlTable : ControlTable, ICloneable
    {
        #region Private variables
        
        #region Dead wood volume change

        /// <summary>
        /// Yearly rates for volume, biomass and density, each built in the constructor from four
        /// values. The biomass set is kept out of the grid by Browsable(false), but it is still
        /// set, stored and cloned like the other two.
        /// </summary>
        private DeadWoodSpeciesCategorySettings _decompositionRateVolume;
        private DeadWoodSpeciesCategorySettings _decompositionRateBiomass;
        private DeadWoodSpeciesCategorySettings _decompositionRateDensity;

        /// <summary>
        /// Starts out built from a single 0 value, so nothing is collected until the user changes
        /// it.
        /// </summary>
        private DeadWoodSpeciesCollectionSettings _proportionDeadWoodCollected;
        /// <summary>
        /// Backing field of UserMortalityDefinition. The grid hides that property unless this table
        /// belongs to the active project's default category.
        /// </summary>
        private UserMortalityDefinition _mortalityPerDiameterClassDefinition;

        #endregion Dead wood volume change

        private double _minDiameter;
        private double _minDensity;

        /// <summary>
        /// Most of the hiding rules in GetPropertyNamesToHide branch on this value, so changing it
        /// changes which initial dead wood properties are visible.
        /// </summary>
        private DeadWoodSourceType _deadWoodSource;
        private DeadWoodSimulationLevelCode _deadWoodSimulationLevel;
        
        /// <summary>
        /// The flag and the four extra decomposition amounts. While the flag is false the amounts
        /// are hidden from the grid, but they keep their stored values.
        /// </summary>
        private bool _enableAdditionalDecomp;
        private double _decompClearFellingNoSoilPrep;
        private double _decompClearFellingSoilPrep;
        private double _decompSetAsideNoSoilPrep;
        private double _decompSetAsideSoilPrep;       

        /// <summary>
        /// Read by GetPropertyNamesToHide only when the source is Database, to decide whether the
        /// level for the remaining classes is shown.
        /// </summary>
        private bool _simualateForRemainingClasses;
        private DecayClassType _lastDecayClassInventoried;
        private DeadWoodSimulationLevelCode _deadWoodSimulationLevelForRemainingClasses;
        /// <summary>
        /// Starts with all five decay classes enabled.
        /// </summary>
        private DecayClassTypeBoolCollection _decayClassToIncludeInTotalVolume;

        private const string _DeadWoodCategory = "1. Dead Wood";
        private const string _InitialDeadWoodCategory = "2. Initial Dead Wood";
        private const string _decompFFAreaCategory = "3. Dead Wood decomposition due to Final Felling";

        #endregion

        #region Constructors

        /// <summary>
        /// Every property is set through its setter, so a change notification is raised for each
        /// one during construction. Every property starts at the value given by its DefaultValue
        /// or ObjectDefaultValues attribute.
        /// </summary>
        public DeadWoodControlTable ()
        {
            // These arrays repeat the ObjectDefaultValues arrays on the matching properties. A
            // changed default has to be made in both places for the two to stay equal.
            DecompositionRateVolume = new DeadWoodSpeciesCategorySettings(new double[] { 0.017, 0.024, 0.036, 0.036 });
            DecompositionRateBiomass = new DeadWoodSpeciesCategorySettings(new double[] { 0.036, 0.048, 0.068, 0.068 });
            DecompositionRateDensity = new DeadWoodSpeciesCategorySettings(new double[] { 0.015, 0.038, 0.075, 0.075 });

            // A new settings object is built here rather than left null, so Clone and any reader
            // find an instance on a freshly built table.
            ProportionDeadWoodCollected = new DeadWoodSpeciesCollectionSettings(0d);
            UserMortalityDefinition = new UserMortalityDefinition();

            #region Default settings

            // The field starts at 0, so this assignment differs from it and raises a notification;
            // the same holds for MinDensity.
            MinDiameter = 10;
            MinDensity = 0.05;

            #endregion
            DeadWoodSource = DeadWoodSourceType.Database;
            DeadWoodSimulationLevel = DeadWoodSimulationLevelCode.Medium;
            LastDecayClassInventoried = DecayClassType.SlightlyDecomposed;
            SimualateForRemainingClasses = true;
            DeadWoodSimulationLevelForRemainingClasses = DeadWoodSimulationLevelCode.Medium;
            // EnableAdditionalDecomposition and AdditionalDecompositionSetAsideNoSoilPrep are not
            // assigned. They keep their field defaults, false and 0, which match their
            // DefaultValue attributes, and they raise no notification during construction.
            AdditionalDecompositionFinalFellingNoSoilPrep = 0.080d;
            AdditionalDecompositionFinalFellingSoilPrep = 0.560d;
            AdditionalDecompositionSetAsideSoilPrep = 0.180d;
            // The two arrays are parallel: each decay class is paired with the flag at the same
            // index, and here every flag is true.
            DecayClassToIncludeInTotalVolume = new DecayClassTypeBoolCollection(
                new DecayClassType[] { DecayClassType.Raw, DecayClassType.Hard, DecayClassType.SlightlyDecomposed, DecayClassType.Decomposed, DecayClassType.VeryDecomposed }, new bool[] { true, true, true, true, true });
        }
        #endregion

        [DisplayName("Decomposition Rate Volume")]
        [Description("Decomposition rate for volume per year and category species (proportion)")]
        [Unit("Proportion/yr")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Category("1. Dead Wood")]
        [ObjectDefaultValues(typeof(DeadWoodSpeciesCategorySettings), new double[] { 0.017, 0.024, 0.036, 0.036 })]
        public DeadWoodSpeciesCategorySettings DecompositionRateVolume
        {
            get { return _decompositionRateVolume; }
            set
            {
                // The old instance is captured before the field is overwritten so the notification
                // can carry both values. There is no equality check, so assigning the same
                // instance again still notifies.
                DeadWoodSpeciesCategorySettings old = _decompositionRateVolume;
                _decompositionRateVolume = value; NotifyPropertyChanged(old, value, "DecompositionRateVolume");
            }
        }

        /// <summary>
        /// Browsable(false) keeps this set out of the grid, so it can only be changed in code.
        /// </summary>
        [DisplayName("Decomposition Rate Biomass")]
        [Description("Decomposition rate for biomass per year and category of species (proportion)")]
        [Unit("Proportion/yr")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Category("1. Dead Wood")]
        [ObjectDefaultValues(typeof(DeadWoodSpeciesCategorySettings), new double[] { 0.036, 0.048, 0.068, 0.068 })]
        [Browsable(false)]
        public DeadWoodSpeciesCategorySettings DecompositionRateBiomass
        {
            get { return _decompositionRateBiomass; }
            set
            {
                // Same pattern as the volume setter: the old value is captured first, and the
                // notification is raised even for an unchanged instance.
                DeadWoodSpeciesCategorySettings old = _decompositionRateBiomass;
                _decompositionRateBiomass = value; NotifyPropertyChanged(old, value, "DecompositionRateBiomass");
            }
        }

        [DisplayName("Decomposition Rate Density")]
        [Description("Decomposition rate for biomass per year and category of species (proportion)")]
        [Unit("Proportion/yr")]
        [Category("1. Dead Wood")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [ObjectDefaultValues(typeof(DeadWoodSpeciesCategorySettings), new double[] { 0.015, 0.038, 0.075, 0.075 })]
        public DeadWoodSpeciesCategorySettings DecompositionRateDensity
        {
            get { return _decompositionRateDensity; }
            set
            {
                DeadWoodSpeciesCategorySettings old = _decompositionRateDensity;
                // Same pattern as the volume setter, with no equality check before notifying.
                _decompositionRateDensity = value; NotifyPropertyChanged(old, value, "DecompositionRateDensity");
            }
        }

        /// <summary>
        /// According to its description, the collected stems go to the Fuel Wood pool when total
        /// felling values are calculated.
        /// </summary>
        [DisplayName("Proportion Mortality Stems Collected")]
        [Description("Proportion of the stems that died from natural mortality (wind damage not included) that is collected per species. These stems will be added to the Fuel Wood pool when calculating total felling values.")]
        [Category("1. Dead Wood"), TypeConverter(typeof(UnitTypeConverter))]
        [ObjectDefaultValues(typeof(DeadWoodSpeciesCollectionSettings), 0.0)]
        public DeadWoodSpeciesCollectionSettings ProportionDeadWoodCollected
        {
            get
            {
                return this._proportionDeadWoodCollected;
            }
            set
            {
                // The old instance is saved before the field is overwritten so that
                // base.NotifyPropertyChanged receives both values.
                DeadWoodSpeciesCollectionSettings old = this._proportionDeadWoodCollected;
                this._proportionDeadWoodCollected = value;
                base.NotifyPropertyChanged(old, value, "ProportionDeadWoodCollected");
            }
        }

        [DisplayName("Min Diameter")]
        [Description("Minimum tree size included in dead wood totals (dead trees and down dead wood), cm")]
        [Unit("cm")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Category("1. Dead Wood")]
        [DefaultValue(10d)]
        public double MinDiameter
        {
            get { return _minDiameter; }
            // Unlike the hand-written setters in this class, this one leaves both the assignment
            // and the notification to the base class's ChangeProperty, which receives the field by
            // reference.
            set { ChangeProperty(ref _minDiameter, value, "MinDiameter"); }
        }

        /// <summary>
        /// The NonVisibleUITypeEditor editor and the per-class DecayClassTypeBoolDefaultValue
        /// attributes sit alongside ObjectDefaultValues. All of them name the same five classes,
        /// each set to true.
        /// </summary>
        [Description("Decay classes to include in total dead wood result variable")]
        [DisplayName("Decay Classes to Include")]
        [ObjectDefaultValues(typeof(DecayClassTypeBoolCollection),
            new DecayClassType[] { DecayClassType.Raw, DecayClassType.Hard, DecayClassType.SlightlyDecomposed, DecayClassType.Decomposed, DecayClassType.VeryDecomposed },
            new bool[] { true, true, true, true, true })]
        [DecayClassTypeBoolCollection.DecayClassTypeBoolDefaultValue(DecayClassType.Raw, true)]
        [DecayClassTypeBoolCollection.DecayClassTypeBoolDefaultValue(DecayClassType.Hard, true)]
        [DecayClassTypeBoolCollection.DecayClassTypeBoolDefaultValue(DecayClassType.SlightlyDecomposed, true)]
        [DecayClassTypeBoolCollection.DecayClassTypeBoolDefaultValue(DecayClassType.Decomposed, true)]
        [DecayClassTypeBoolCollection.DecayClassTypeBoolDefaultValue(DecayClassType.VeryDecomposed, true)]
        [Category("1. Dead Wood")]
        [Editor(typeof(NonVisibleUITypeEditor), typeof(UITypeEditor))]
        public DecayClassTypeBoolCollection DecayClassToIncludeInTotalVolume
        {
            get
            {
                return _decayClassToIncludeInTotalVolume;
            }
            set
            {
                // The != comparison skips reassignment and notification when the incoming value
                // compares equal to the stored one.
                if(value != _decayClassToIncludeInTotalVolume)
                {
                    var oldValue = _decayClassToIncludeInTotalVolume;
                    _decayClassToIncludeInTotalVolume = value;
                    NotifyPropertyChanged(oldValue, value, "DecayClassToIncludeInTotalVolume");
                }
            }
        }

        /// <summary>
        /// Values below this threshold are described as leaving the system; the default is 0.05 ton
        /// dry matter per m³.
        /// </summary>
        [DisplayName("Min Density")]
        [Description(" Min density: dead wood with less density is ignored and \"leaves\" the system (ton dry matter/m³")]
        [Unit("ton dry matter/m3")]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Category("1. Dead Wood")]
        [DefaultValue(0.05)]
        public double MinDensity
        {
            get { return _minDensity; }
            set { ChangeProperty(ref _minDensity, value, "MinDensity"); }
        }

        /// <summary>
        /// Shown in the grid only when isWithinDefaultCC returns true; otherwise
        /// GetPropertyNamesToHide adds its name.
        /// </summary>
        [Description("Diameter classes to use for when simulating with the 'Mortality per diameter class' result type")]
        [Category("1. Dead Wood")]
        [ObjectDefaultValues(typeof(UserMortalityDefinition))]
        [DisplayName("Mortality Diameter Classes")]
        [Editor(typeof(MortalityPerDiameterEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        public UserMortalityDefinition UserMortalityDefinition
        {
            get { return _mortalityPerDiameterClassDefinition; }
            // The property name given to ChangeProperty is UserMortalityDefinition, not the
            // field's name, so listeners see the public name.
            set { ChangeProperty(ref this._mortalityPerDiameterClassDefinition, value, "UserMortalityDefinition"); }
        }

        [Description("Source for initial dead wood. If Database is selected initial dead wood will be primarily read from inventoried dead wood, secondarily standregister is read for " + 
            "data on dead wood. If Simulation is selected initial dead wood is simulated at level given in setting for simulation level." + 
            "Select None to prevent any creation of initial on dead wood.")]
        [Category("2. Initial Dead Wood")]
        [DefaultValue(DeadWoodSourceType.Database)]
        [DisplayName("Initial Dead Wood")]
        [PropertyOrder(2)]
        public DeadWoodSourceType DeadWoodSource
        {
            get
            {
                return _deadWoodSource;
            }
            set
            {
                // Only a real change notifies. Because GetPropertyNamesToHide reads this field,
                // the set of visible initial dead wood properties follows the new value.
                if(value != _deadWoodSource)
                {
                    DeadWoodSourceType oldValue = _deadWoodSource;
                    _deadWoodSource = value;
                    NotifyPropertyChanged(oldValue, value, "DeadWoodSource");
                }
            }
        }

        /// <summary>
        /// Visible only when the source is Simulate. GetVolumeForSimulationLevel turns this code
        /// into m³/ha.
        /// </summary>
        [Description("Amount of initial dead wood to simulate. Low = 2.15 m³/ha, Medium = 4.3 m³/ha, High = 8.6 m³/ha")]
        [Category("2. Initial Dead Wood")]
        [DefaultValue(DeadWoodSimulationLevelCode.Medium)]
        [DisplayName("Simulation Level")]
        [Unit("m³/ha")]
        public DeadWoodSimulationLevelCode DeadWoodSimulationLevel
        {
            get
            {
                return _deadWoodSimulationLevel;
            }
            set
            {
                if(value != _deadWoodSimulationLevel)
                {
                    DeadWoodSimulationLevelCode oldValue = _deadWoodSimulationLevel;
                    _deadWoodSimulationLevel = value;
                    NotifyPropertyChanged(oldValue, value, "DeadWoodSimulationLevel");
                }
            }
        }

        /// <summary>
        /// Visible only when the source is Database. Set to VeryDecomposed, it also hides the two
        /// remaining-classes properties.
        /// </summary>
        [Description("If for example only decay classes 0-2 have been inventoried, set to 2 = Slightly decomposed.")]
        [Category("2. Initial Dead Wood")]
        [DefaultValue(DecayClassType.SlightlyDecomposed)]
        [PropertyOrder(3)]
        [DisplayName("Last Decay Class Inventoried")]
        public DecayClassType LastDecayClassInventoried
        {
            get
            {
                return _lastDecayClassInventoried;
            }
            set
            {
                // Compared with Equals, so assigning the current class again raises no
                // notification.
                if(!value.Equals(_lastDecayClassInventoried))
                {
                    DecayClassType oldValue = _lastDecayClassInventoried;
                    _lastDecayClassInventoried = value;
                    NotifyPropertyChanged(oldValue, value, "LastDecayClassInventoried");
                }
            }
        }

        /// <summary>
        /// Visible only when the source is Database and the last inventoried class is not
        /// VeryDecomposed. When false, it hides DeadWoodSimulationLevelForRemainingClasses.
        /// </summary>
        [Description("Add volume classes not inventoried. Set to true if dead wood has been inventoried only for example for class 0-2." + 
            " The amount is determined by the same settings as used when letting the program simulate the initial occurrence of dead wood. This" +
            " means that, for example, volumes are added to class 3 and 4 to constitute 23 % and 27 %, respectively, of the total dead wood volume.")]
        [Category("2. Initial Dead Wood")]
        [DefaultValue(true)]
        [DisplayName("Simulate for Remaining Classes ")]
        [PropertyOrder(4)]
        public bool SimualateForRemainingClasses
        {
            get
            {
                return _simualateForRemainingClasses;
            }
            set
            {
                if(!value.Equals(_simualateForRemainingClasses))
                {
                    bool oldValue = _simualateForRemainingClasses;
                    _simualateForRemainingClasses = value;
                    NotifyPropertyChanged(oldValue, value, "SimualateForRemainingClasses");
                }
            }
        }

        /// <summary>
        /// Visible only when the source is Database, the last inventoried class is not
        /// VeryDecomposed, and SimualateForRemainingClasses is true.
        /// </summary>
        [Description("Amount of initial dead wood to simulate taking all classes into account. Low = 2.15 m³/ha, Medium = 4.3 m³/ha, High = 8.6 m³/ha")]
        [Category("2. Initial Dead Wood")]
        [DefaultValue(DeadWoodSimulationLevelCode.Medium)]
        [DisplayName("Simulation Level For Remaining Classes")]
        [PropertyOrder(5)]
        public DeadWoodSimulationLevelCode DeadWoodSimulationLevelForRemainingClasses
        {
            get
            {
                return _deadWoodSimulationLevelForRemainingClasses;
            }
            set
            {
                if(value != _deadWoodSimulationLevelForRemainingClasses)
                {
                    DeadWoodSimulationLevelCode oldValue = _deadWoodSimulationLevelForRemainingClasses;
                    _deadWoodSimulationLevelForRemainingClasses = value;
                    NotifyPropertyChanged(oldValue, value, "DeadWoodSimulationLevelForRemainingClasses");
                }
            }
        }

        /// <summary>
        /// The four amounts below are shown only while this is true. Turning it off hides them
        /// without resetting them.
        /// </summary>
        [Description("Enable additional decomposition of dead wood in areas where final felling is performed")]
        [Category("3. Dead Wood decomposition due to Final Felling")]
        [DefaultValue(false)]
        [DisplayName("Enable decomposition due to Final Felling")]
        [PropertyOrder(5)]
        public bool EnableAdditionalDecomposition
        {
            get
            {
                return _enableAdditionalDecomp;
            }
            set
            {
                if(!value.Equals(_enableAdditionalDecomp))
                {
                    bool oldValue = _enableAdditionalDecomp;
                    _enableAdditionalDecomp = value;
                    NotifyPropertyChanged(oldValue, value, "EnableAdditionalDecomposition");
                }
            }
        }

        /// <summary>
        /// Hidden from the grid while EnableAdditionalDecomposition is false. Its default of 0.080
        /// is set in the constructor.
        /// </summary>
        [Description("Amount of additional decomposition of dead wood when final felling is performed on clear felling areas without soil preparation")]
        [Category("3. Dead Wood decomposition due to Final Felling")]
        [DefaultValue(0.080d)]
        [DisplayName("Decomp. Final Felling No Soil Preparation")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(UnitTypeConverter)), Unit("%")]
        public double AdditionalDecompositionFinalFellingNoSoilPrep
        {
            get
            {
                return _decompClearFellingNoSoilPrep;
            }
            set
            {
                // The Equals check means a repeat assignment of the same double leaves the field
                // untouched and raises no notification; the three setters below follow the same
                // pattern.
                if(!value.Equals(_decompClearFellingNoSoilPrep))
                {
                    double oldValue = _decompClearFellingNoSoilPrep;
                    _decompClearFellingNoSoilPrep = value;
                    NotifyPropertyChanged(oldValue, value, "AdditionalDecompositionFinalFellingNoSoilPrep");
                }
            }
        }

        /// <summary>
        /// Hidden while EnableAdditionalDecomposition is false. Its default of 0.560 is set in the
        /// constructor.
        /// </summary>
        [Description("Amount of additional decomposition of dead wood when final felling is performed on clear felling areas with soil preparation")]
        [Category("3. Dead Wood decomposition due to Final Felling")]
        [DefaultValue(0.560d)]
        [DisplayName("Decomp. Final Felling Soil Preparation")]
        [PropertyOrder(20)]
        [TypeConverter(typeof(UnitTypeConverter)), Unit("%")]
        public double AdditionalDecompositionFinalFellingSoilPrep
        {
            get
            {
                return _decompClearFellingSoilPrep;
            }
            set
            {
                if(!value.Equals(_decompClearFellingSoilPrep))
                {
                    double oldValue = _decompClearFellingSoilPrep;
                    _decompClearFellingSoilPrep = value;
                    NotifyPropertyChanged(oldValue, value, "AdditionalDecompositionFinalFellingSoilPrep");
                }
            }
        }

        /// <summary>
        /// Default 0, which is already the field's initial value, so the constructor does not
        /// assign it.
        /// </summary>
        [Description("Amount of additional decomposition of dead wood when final felling is performed on set-aside areas without soil preparation")]
        [Category("3. Dead Wood decomposition due to Final Felling")]
        [DefaultValue(0d)]
        [DisplayName("Decomp. Set-Asides No Soil Preparation")]
        [PropertyOrder(30)]
        [TypeConverter(typeof(UnitTypeConverter)), Unit("%")]
        public double AdditionalDecompositionSetAsideNoSoilPrep
        {
            get
            {
                return _decompSetAsideNoSoilPrep;
            }
            set
            {
                if(!value.Equals(_decompSetAsideNoSoilPrep))
                {
                    double oldValue = _decompSetAsideNoSoilPrep;
                    _decompSetAsideNoSoilPrep = value;
                    NotifyPropertyChanged(oldValue, value, "AdditionalDecompositionSetAsideNoSoilPrep");
                }
            }
        }

        /// <summary>
        /// Hidden while EnableAdditionalDecomposition is false. Its default of 0.180 is set in the
        /// constructor.
        /// </summary>
        [Description("Amount of additional decomposition of dead wood when final felling is performed on set-aside areas with soil preparation")]
        [Category("3. Dead Wood decomposition due to Final Felling")]
        [DefaultValue(0.180d)]
        [DisplayName("Decomp. Set-Asides Soil Preparation")]
        [PropertyOrder(40)]
        [TypeConverter(typeof(UnitTypeConverter)), Unit("%")]
        public double AdditionalDecompositionSetAsideSoilPrep
        {
            get
            {
                return _decompSetAsideSoilPrep;
            }
            set
            {
                if(!value.Equals(_decompSetAsideSoilPrep))
                {
                    double oldValue = _decompSetAsideSoilPrep;
                    _decompSetAsideSoilPrep = value;
                    NotifyPropertyChanged(oldValue, value, "AdditionalDecompositionSetAsideSoilPrep");
                }
            }
        }

        /// <summary>
        /// Maps a simulation level to a volume in m³/ha: Low gives 2.15, Medium 4.30 and High 8.60,
        /// each level doubling the one before (2.15 × 2 = 4.30, 4.30 × 2 = 8.60). Any other value
        /// of the enum, including an integer cast to it, throws ArgumentOutOfRangeException naming
        /// the parameter.
        /// </summary>
        public static double GetVolumeForSimulationLevel(DeadWoodSimulationLevelCode simulationLevel)
        {
            switch(simulationLevel)
            {
                case DeadWoodSimulationLevelCode.Low:
                    return 2.15d;
                case DeadWoodSimulationLevelCode.Medium:
                    return 4.30d;
                case DeadWoodSimulationLevelCode.High:
                    return 8.60d;
                default:
                    throw new ArgumentOutOfRangeException("simulationLevel");
            }
        }

        /// <summary>
        /// Starts from the base class's names and adds names according to the current settings.
        /// Example: source Database, last class VeryDecomposed and extra decomposition off hides
        /// DeadWoodSimulationLevel, SimualateForRemainingClasses,
        /// DeadWoodSimulationLevelForRemainingClasses and the four decomposition amounts. Names can
        /// be added more than once when several rules apply.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            List<string> list = new List<string>(base.GetPropertyNamesToHide());

            // Any source other than Simulate hides the simulation level, because that level is
            // only used for simulated initial dead wood.
            if(_deadWoodSource != DeadWoodSourceType.Simulate)
            {
                list.Add("DeadWoodSimulationLevel");
            }

            // Any source other than Database hides all three inventory-related properties. A
            // source that is neither Database nor Simulate therefore hides both groups.
            if(_deadWoodSource != DeadWoodSourceType.Database)
            {
                list.Add("LastDecayClassInventoried");
                list.Add("SimualateForRemainingClasses");
                list.Add("DeadWoodSimulationLevelForRemainingClasses");
            }

            // When every decay class up to VeryDecomposed has been inventoried, no class is left
            // to simulate, so both remaining-classes properties are hidden.
            if(_deadWoodSource == DeadWoodSourceType.Database && LastDecayClassInventoried == DecayClassType.VeryDecomposed)
            {
                list.Add("SimualateForRemainingClasses");
                list.Add("DeadWoodSimulationLevelForRemainingClasses");
            }

            // With simulation of the remaining classes turned off, their level has no effect and
            // is hidden.
            if(_deadWoodSource == DeadWoodSourceType.Database && !SimualateForRemainingClasses)
            {
                list.Add("DeadWoodSimulationLevelForRemainingClasses");
            }

            // The four amounts are hidden while the extra decomposition is disabled.
            if(!_enableAdditionalDecomp)
            {
                list.Add("AdditionalDecompositionFinalFellingNoSoilPrep");
                list.Add("AdditionalDecompositionFinalFellingSoilPrep");
                list.Add("AdditionalDecompositionSetAsideNoSoilPrep");
                list.Add("AdditionalDecompositionSetAsideSoilPrep");
            }

            // This depends on the active project rather than on this table's fields, so the result
            // can change when another project becomes active.
            if (!isWithinDefaultCC())
            {
                list.Add("UserMortalityDefinition");
            }

            // The list always holds at least the base names. The else branch is reached only when
            // both the base and every rule here contribute nothing, and in that case the base
            // method is called a second time.
            if(list.Count > 0)
            {
                return list.ToArray();
            }
            else
            {
                return base.GetPropertyNamesToHide();
            }
        }

        /// <summary>
        /// Returns a constant that does not depend on any setting of the table.
        /// </summary>
        public override int GetLatestVersion()
        {            
            return 2;
        }

        /// <summary>
        /// Looks up the active project through the project service. With no active project it
        /// returns false without consulting any category, which hides UserMortalityDefinition.
        /// Otherwise it asks whether the project's default ControlCategory-type category contains
        /// this table.
        /// </summary>
        private bool isWithinDefaultCC()
        {
            Teldevex.Heureka.BaseLayer.Projects.IProject project =
                 Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get()
                 .ActiveProject;

            return project != null &&
                 ControlCategory.GetDefault(project, ControlCategoryType.ControlCategory).ContainsControlTable(this);
        }

        /// <summary>
        ///creates a clone of the current instance.
        ///this is not a shallow copy since all nested objects will be cloned too.
        /// </summary>        
        public new DeadWoodControlTable Clone()
        {
            // MemberwiseClone copies every field, so the doubles, bools and enums are already
            // independent. The reference fields still point at this table's objects until they are
            // replaced below.
            DeadWoodControlTable clone = (DeadWoodControlTable) MemberwiseClone();
            // Runs before the setters below, so whatever ClearEventHandlers removes is already
            // gone when they raise change notifications on the clone.
            clone.ClearEventHandlers();
            // A null field is left as the null copied by MemberwiseClone. Each non-null nested
            // object is replaced by its own Clone through the public setter, which also raises a
            // notification on the clone.
            if (_decompositionRateBiomass != null)
            {
                clone.DecompositionRateBiomass = _decompositionRateBiomass.Clone();
            }

            if (_decompositionRateVolume != null)
            {
                clone.DecompositionRateVolume = _decompositionRateVolume.Clone();
            }

            if (_decompositionRateDensity != null)
            {
                clone.DecompositionRateDensity = _decompositionRateDensity.Clone();
            }

            if (_proportionDeadWoodCollected != null)
            {
                clone.ProportionDeadWoodCollected = _proportionDeadWoodCollected.Clone();
            }

            if (_decayClassToIncludeInTotalVolume != null)
            {
                // The decay class flags are cloned too, so toggling a class on the copy does not
                // affect this table.
                clone.DecayClassToIncludeInTotalVolume = _decayClassToIncludeInTotalVolume.Clone();
            }
            if (_mortalityPerDiameterClassDefinition != null)
            {
                // The mortality definition is reached through the field but replaced through
                // UserMortalityDefinition, the property that wraps it.
                clone.UserMortalityDefinition = _mortalityPerDiameterClassDefinition.Clone();
            }
            return clone;
        }

        /// <summary>
        /// Explicit interface implementation, so callers holding an ICloneable get the same copy as
        /// the typed Clone, returned as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
