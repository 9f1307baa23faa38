using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Contains property values used by <see cref="ITreatmentModel"/> when performing the simulation.
    /// </summary>
    /// <remarks>INotifyPropertyChanged is sent when either first level properties are changed or one of
    /// the ExpandableProperty:s are changed.<br></br>
    /// Numerical values are always entered as a percentages, unless stated otherwise.</remarks>
    [
    TypeConverter(typeof(PropertySorter)),
    ControlTable(Category = ControlCategoryType.ControlCategory),
    Description("Scenario Settings"),
    HelpPage("ControlTable_Scenario_Settings")
    ]
    public class SimulationControlTable : ControlTable, ICloneable
    {
        #region Category description strings

        private const string _PROGRAMRESTRICTIONS_GENERAL = "01. Program Restrictions";
        private const string _HARVESTLEVELS_CATEGORY = "02. Harvest Levels";
        private const string _PRIORITY_FUNCTION_CATEGORY = "03. Priority Functions";
        private const string _REGENERATION_CATEGORY = "04. Regeneration";
        private const string _CLEANING_CATEGORY = "05. Cleaning";
        private const string _FERTILIZATION_CATEGORY = "06.1 Fertilization - Established Forest";
        private const string _INTENSIVE_FERTILIZATION_CATEGORY = "06.2 Intensive Fertilization (young forest)";
        private const string _THINNING_CATEGORY = "07. Thinning";
        private const string _SELECTION_CATEGORY = "08. Selection Felling";
        private const string _FINAL_FELLING_CATEGORY = "09. Final Felling";
        private const string _PROGRAMRESTRICTIONS_FOREST_FUEL = "10. Biofuels";
        #endregion

        private TreatmentMaxAreaSettings _intensiveFertilizationArea;
        private MinMax _meanHeightIntensiveFertilization;
        private double _minSpruceProportionIntensiveFertilization;
        private int _minNoOfStemsIntensiveFertilization;
        private int _recStemsAfterCleaningIntensiveFertilization;
        private int _noOfPlantsIntensiveFertilization;
        private IntensiveFertilizationSiteIndexSettings _intensiveFertilizationSiteIndexSettings;
        private bool _useBreedingFertilization;
        private TreatmentMaxAreaSettings _fertilizationArea;
        private double _maxRelativeAgeFertilization;
        private int _minIntervalFertalization;
        private int _minIntervalTreatment;
        private int _maxAmountFertilization;
        private FertilizationPriority _fertilizationPriority;
        private double _maxMeanHeightPlantation;
        private ThinningPriority _thinningPriority;
        private TreatmentMaxVolumeSettings _thinningVolume;
        private ThinningGradeSettings _thinningGradeSettings;
        private bool _enforceThinning;
        private EnforcedThinningShareSettings _enforcedThinning;
        private EnforcedThinningGradeSettings _enforcedThinningGrade;
        private ClearcutPriorityFunction _finalFellingPriority;
        private TreatmentMaxVolumeSettings _finalFellingVolume;
        private double _minRelativeAgeFinalFelling;
        private bool _enforceFinalFelling;
        private EnforcedFinalFellingShareSettings _enforcedFinalFelling;
        private TreatmentMaxVolumeSettings _selectionFellingVolume;
        private CleaningPriority _cleaningPriority;
        private TreatmentMaxAreaSettings _cleaningArea;
        private NormalProductionConfiguration _referenceProduction;
        private TotalHarvestLevelConfiguration _harvestLevelAutomatic;
        private int _minIntervalSelections;
        private double _areaExtentForestFuelThinning;
        private double _areaExtentForestFuelFF;
        private double _areaExtentStump;
        private double _areaExtentForestFuelSelection;
        private int _minIntervalIntensiveFertalization = 10;
        private bool _extractForestFuelDuringThinning;
        private bool _extractForestFuelDuringSelection;
        private bool _extractForestFuelDuringFinalFelling;
        private TreatmentManagement _treatmentManagement;
        private TreatmentPrioritySettings _treatmentPriority;
        private CuttingPriorityFunction _cuttingPriorityFunction;
        private int _randomSeed;
        private double _probabilitySkip;
        private int _priorityFunctionPeriods;
        private ThinningVolumeProportion _thinningVolumeProportionFunction;
        private double _thinningProportion;
        private bool _checkerboardKeepAsSeparate;
        private ThinningDistributionSettings _thinningDistribution;


        /// <summary>
        /// Initializes a new instance of the <see cref="SimulationControlTable"/> class.
        /// </summary>
        public SimulationControlTable()
        {
            // Property setters are used, so nested objects with handler swaps are hooked from the
            // start. These values must match the ObjectDefaultValues attributes on the properties,
            // or the property grid will show the defaults as modified.
            ThinningPriority = new ThinningPriority(-0.01, 0.01, 0, 0.1, 0.7);
            FertilizationPriority = new FertilizationPriority(1, 0.05, 0);
            CleaningPriority = new CleaningPriority(0.015, -0.05, 0.15);
            ReferenceProduction = new NormalProductionConfiguration();
            HarvestLevelAutomatic = new TotalHarvestLevelConfiguration();
            MeanHeightIntensiveFertilization = new MinMax(2, 4);
            CleaningArea = new TreatmentMaxAreaSettings(0.75);
            IntensiveFertilizationArea = new TreatmentMaxAreaSettings(0);
            FertilizationArea = new TreatmentMaxAreaSettings(0);
            SelectionFellingVolume = new TreatmentMaxVolumeSettings();
            ThinningVolume = new TreatmentMaxVolumeSettings();
            FinalFellingVolume = new TreatmentMaxVolumeSettings();
            EnforcedFinalFellingShare = new EnforcedFinalFellingShareSettings(.35);
            EnforcedThinningShare = new EnforcedThinningShareSettings(.5);
            EnforcedThinningGrade = new EnforcedThinningGradeSettings(.3, 1, 0.25);
            TreatmentPriority = new TreatmentPrioritySettings(
                TreatmentPrioritySettings.TreatmentPriorityType.Cleaning,
                TreatmentPrioritySettings.TreatmentPriorityType.Plantation,
                TreatmentPrioritySettings.TreatmentPriorityType.Thinning);
            // ThinningGrade, ThinningDistribution and ThinningVolumeProportionFunction are not
            // assigned here and stay null until set from outside. Clone checks for null before
            // copying them.
            SiteIndexIntensiveFertilization = new IntensiveFertilizationSiteIndexSettings(26, 30, 34);
        }

        #region Program Restrictions

        /// <summary>
        /// Gets or sets <see cref="TreatmentManagement">Treatment Management</see> used for the simulation.
        /// </summary>
        [
        Description("Management System"),
        Category(_PROGRAMRESTRICTIONS_GENERAL),
        DefaultValue(TreatmentManagement.EvenAged),
        DisplayName("Management System"),
        PropertyOrder(1)
        ]
        public TreatmentManagement ManagementSystem
        {
            get { return _treatmentManagement; }
            set
            {
                // Combined is never stored. It is turned into NoManagement before the equality
                // check, so choosing Combined while NoManagement is already set changes nothing
                // and raises no notification.
                if (value == TreatmentManagement.None)
                {
                    value = TreatmentManagement.Unmanaged;
                }
                // Returning early means an unchanged value neither repeats the project lookup
                // below nor raises a change notification.
                if (value == _treatmentManagement)
                {
                    return;
                }
                // Turning management off also sets "remove existing overstorey" to NoRemoval in
                // the treatment model settings of the same control category. This happens before
                // the new value is stored and announced.
                if (value == TreatmentManagement.Unmanaged)
                {
                    // Set remove existing overstorey = no
                    IProject activeProject = Service<IProjectService>.Get().ActiveProject;
                    // Without an active project there is no category to update, so only the
                    // management system itself changes.
                    if (activeProject != null)
                    {
                        // The owning category is the first project control category whose
                        // ControlTables contains this instance. If no category holds it, the
                        // overstorey setting is left as it is.
                        ControlCategory thisCategory = new ProjectItemLoader<ControlCategory>(activeProject)
                            .GetItems()
                            .FirstOrDefault(cc => cc.ControlTables.Contains(this));
                        if (thisCategory != null)
                        {
                            TreatmentModelControlTable treatmentModelControlTable =
                                (TreatmentModelControlTable)
                                thisCategory.GetControlTable(typeof(TreatmentModelControlTable), false);
                            // A null result from the lookup with false means the category has no
                            // treatment model table of its own.
                            if (treatmentModelControlTable == null)
                            {
                                // The table returned by the lookup with true is cloned and added
                                // to this category, so the NoRemoval edit lands on a table owned
                                // by this category rather than on the instance the lookup
                                // returned.
                                treatmentModelControlTable =
                                    ((TreatmentModelControlTable)
                                     thisCategory.GetControlTable(typeof(TreatmentModelControlTable), true)).Clone
                                        ();
                                thisCategory.AddControlTable(treatmentModelControlTable);
                            }

                            treatmentModelControlTable.RemoveExistingOverstorey =
                                RemoveExistingOverstoreyStrategy.Leave;
                        }
                    }
                }

                // The management system is stored and announced only after the overstorey side
                // effect. Listeners that read the treatment model table on this notification
                // therefore already see NoRemoval.
                ChangeProperty(ref _treatmentManagement, value, "ManagementSystem");
            }
        }

        /// <summary>
        /// Gets or sets value for setting to save checkerboard stands as separate from non checkerboard
        /// </summary>
        [
        DefaultValue(false),
        Category(_PROGRAMRESTRICTIONS_GENERAL),
        Description(
            "Checkerboard stands will be simulated separate and results saved under new temporary treatment units labelled 'Black' and 'White'. Enabling this setting will improve simulation performance"),
        DisplayName("Separate Checkerboard Results"),
        PropertyOrder(2)
        ]
        public bool CheckerboardKeepAsSeparate
        {
            get { return _checkerboardKeepAsSeparate; }
            set { ChangeProperty(ref _checkerboardKeepAsSeparate, value, "CheckerboardKeepAsSeparate"); }
        }

        /// <summary>
        /// Gets or sets the number of periods where RT priority functions are to be used.
        /// </summary>
        [
        Description("Number of periods where RT priority functions are to be used."),
        Category(_PROGRAMRESTRICTIONS_GENERAL),
        DefaultValue(21),
        DisplayName("Priority Function Periods"),
        PropertyOrder(3)
        ]
        public int PriorityFunctionPeriods
        {
            get { return _priorityFunctionPeriods; }
            set
            {
                if (value == _priorityFunctionPeriods)
                {
                    return;
                }

                ChangeProperty(ref _priorityFunctionPeriods, value, "PriorityFunctionPeriods");
            }
        }

        /// <summary>
        /// Gets or sets the order in which treatments are to be evaluated and performed in treatment programs. 
        /// Only a subset of treatments is available for ordering.
        /// </summary>
        [
        Description(
            "Order in which treatments are to be generated in treatment programs. Only a subset of treatments is available for ordering"),
        Category(_PROGRAMRESTRICTIONS_GENERAL),
        ObjectDefaultValues(typeof (TreatmentPrioritySettings),
            TreatmentPrioritySettings.TreatmentPriorityType.Cleaning,
            TreatmentPrioritySettings.TreatmentPriorityType.Plantation,
            TreatmentPrioritySettings.TreatmentPriorityType.Thinning),
        DisplayName("Treatment Priority"),
        PropertyOrder(4)
        ]
        public TreatmentPrioritySettings TreatmentPriority
        {
            get { return _treatmentPriority; }
            set
            {
                if (value != _treatmentPriority)
                {
                    TreatmentPrioritySettings oldVal = _treatmentPriority;
                    _treatmentPriority = value;
                    NotifyPropertyChanged(oldVal, value, "TreatmentPriority");
                }
            }
        }

        /// <summary>
        /// Gets or sets the function to use for prioritizing final felling.
        /// </summary>
        [
        Description("Determines which function will be used for cutting prioritizing"),
        Category(_PROGRAMRESTRICTIONS_GENERAL),
        DefaultValue(CuttingPriorityFunction.PeriodicalProduction),
        DisplayName("Cutting Priority Function"),
        PropertyOrder(5)
        ]
        public CuttingPriorityFunction CuttingPriorityFunction
        {
            get { return _cuttingPriorityFunction; }
            set
            {
                if (value != _cuttingPriorityFunction)
                {
                    CuttingPriorityFunction oldVal = _cuttingPriorityFunction;
                    _cuttingPriorityFunction = value;
                    NotifyPropertyChanged(oldVal, value, "CuttingPriorityFunction");
                }
            }
        }

        #endregion

        #region Harvest Levels

        /// <summary>
        /// Gets calculated harvest levels Periodic, Annual and per ha.
        /// </summary>
        [
        Category(_HARVESTLEVELS_CATEGORY),
        Description("Function to calculate automatic harvest level"),
        DisplayName("Total Harvest Level, automatic"),
        ObjectDefaultValues(typeof (TotalHarvestLevelConfiguration)),
        PropertyOrder(10)
        ]
        public TotalHarvestLevelConfiguration HarvestLevelAutomatic
        {
            get { return _harvestLevelAutomatic; }
            set
            {
                if (value != _harvestLevelAutomatic)
                {
                    TotalHarvestLevelConfiguration oldVal = _harvestLevelAutomatic;
                    _harvestLevelAutomatic = value;
                    NotifyPropertyChanged(oldVal, value, "HarvestLevelAutomatic");
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference production function (norm production).
        /// </summary>
        /// <value>The reference production function.</value>
        /// <remarks>Based on "Pmod"-function (allometric growth curve), gives percentage 
        /// accumlated growth at a given relative age. Equals 100 at relative age 1. Used in calculation of Harvest Level Automatic.</remarks>
        [
        Category(_HARVESTLEVELS_CATEGORY),
        Description(
            "Reference production function (norm production). Based on \"Pmod\"-function(allometric growth curve, by Ekholm och Lind 1980), gives percentage accumlated growth at a given relative age. Equals 100 at relative age 1. Used in calculation of Harvest Level Automatic, and "
            ),
        DisplayName("Reference Production"),
        ObjectDefaultValues(typeof (NormalProductionConfiguration)),
        PropertyOrder(20)
        ]
        public NormalProductionConfiguration ReferenceProduction
        {
            get { return _referenceProduction; }
            set
            {
                if (value != _referenceProduction)
                {
                    NormalProductionConfiguration oldVal = _referenceProduction;
                    _referenceProduction = value;
                    NotifyPropertyChanged(oldVal, value, "ReferenceProduction");
                }
            }
        }

        /// <summary>
        /// Gets or sets the final felling volume, in 1000 m3sk/yr. If negative or zero, final felling volume 
        /// is calculated automatically.
        /// </summary>
        [
        Description(
            "Manually set annual harvest volume target for final felling in each period, in 1000 m3sk/yr. If negative or zero, final felling volume is calculated automatically"),
        DisplayName("Final Felling Volume Per Year"),
        Category(_HARVESTLEVELS_CATEGORY),
        ObjectDefaultValues(typeof (TreatmentMaxVolumeSettings)),
        PropertyOrder(30)
        ]
        public TreatmentMaxVolumeSettings FinalFellingVolume
        {
            get { return _finalFellingVolume; }
            set
            {
                if (value != _finalFellingVolume)
                {
                    TreatmentMaxVolumeSettings oldVal = _finalFellingVolume;
                    _finalFellingVolume = value;
                    NotifyPropertyChanged(oldVal, value, "FinalFellingVolume");
                }
            }
        }

        /// <summary>
        /// Gets or sets the thinning max volume, in 1000 m3sk/yr. If MaxVolume below 0, thinning is restricted by 
        /// MaxProportion.
        /// </summary>
        [
        Description(
            "Thinning volume target per year in each period, in 1000 m3sk/yr. If negative or zero, thinning volume is calculated manually and restricted by Max Thinning Proportion"
            ),
        DisplayName("Thinning Volume Per Year"),
        Category(_HARVESTLEVELS_CATEGORY),
        ObjectDefaultValues(typeof (TreatmentMaxVolumeSettings)),
        PropertyOrder(40)
        ]
        public TreatmentMaxVolumeSettings ThinningVolume
        {
            get { return _thinningVolume; }
            set
            {
                if (value != _thinningVolume)
                {
                    TreatmentMaxVolumeSettings oldVal = _thinningVolume;
                    _thinningVolume = value;
                    NotifyPropertyChanged(oldVal, value, "ThinningVolume");
                }
            }
        }

        /// <summary>
        /// Gets or sets the coefficient alfa in automatic thinning volume function.
        /// </summary>
        [
        Description(
            "Function coefficients to calculate thinning volume in each period according to P(thinning) =  alfa + beta*siteFertility^gamma. Used when thinning harvest levels are automatically calculated"
            ),
        DisplayName("Thinning Volume Proportion, automatic"),
        Category(_HARVESTLEVELS_CATEGORY),
        ObjectDefaultValues(typeof (ThinningVolumeProportion), 0.3, 0.03, 1),
        PropertyOrder(50)
        ]
        public ThinningVolumeProportion ThinningVolumeProportionFunction
        {
            get { return _thinningVolumeProportionFunction; }
            set
            {
                if (value != _thinningVolumeProportionFunction)
                {
                    ThinningVolumeProportion thinningVPF = _thinningVolumeProportionFunction;
                    _thinningVolumeProportionFunction = value;
                    NotifyPropertyChanged(thinningVPF, value, "ThinningVolumeProportionFunction");
                }
            }
        }

        [Browsable(false)]
        [Obsolete("Use ProbabilitySkipPrioritizedTreatmentUnit instead")]
        public int SkipNthPrioritizedTreatmentUnit
        {
            get { return 0; }
            // The obsolete "skip every Nth unit" value is turned into a probability of 1/N. For
            // example, 4 becomes 0.25. Zero or a negative value becomes 0, meaning no skipping.
            // The getter always returns 0.
            set { _probabilitySkip = value > 0 ? 1.0 / value : 0; }
        }

        /// <summary>
        /// Gets or sets the Thinning proportion.
        /// </summary>
        [
        Description("Max cut volume, in percentage of the total production. If Thinning Volume is set, this value is not used"),
        Category(_HARVESTLEVELS_CATEGORY),
        DefaultValue(1.0),
        TypeConverter(typeof (PercentTypeConverter)),
        DisplayName("Max Proportion Thinning"),
        PropertyOrder(51)
        ]
        public double ThinningProportion
        {
            get { return _thinningProportion; }
            set
            {
                if (!value.Equals(_thinningProportion))
                {
                    double old = _thinningProportion;
                    _thinningProportion = value;
                    NotifyPropertyChanged(old, value, "ThinningProportion");
                }
            }
        }

        [
            Description("Accumulated thinning proportion over a rotation under Reference Production"),
            Category(_HARVESTLEVELS_CATEGORY),
            ObjectDefaultValues(typeof(ThinningDistributionSettings), new double[] { 0, 0, 0, 0.08, 0.28, 0.48, 0.68, 0.88, 1.0, 1.0 }),
            DisplayName("Thinning Distribution"),
            PropertyOrder(60)
        ]
        public ThinningDistributionSettings ThinningDistribution
        {
            get { return _thinningDistribution; }
            set
            {
                if (value != _thinningDistribution)
                {
                    ThinningDistributionSettings old = _thinningDistribution;
                    _thinningDistribution = value;
                    NotifyPropertyChanged(old, value, "ThinningDistribution");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Selection max volume, in 1000 m3sk/yr. If MaxVolume negative or zero, 
        /// selection felling is restricted by MaxProportion.
        /// </summary>
        [
        Description(
            "Selection harvesting volume target per year in each period, in 1000 m3sk/yr. If MaxVolume negative or zero, selection felling is restricted by MaxProportion"
            ),
        DisplayName("Selection Felling Volume Per Year"),
        Category(_HARVESTLEVELS_CATEGORY),
        ObjectDefaultValues(typeof (TreatmentMaxVolumeSettings)),
        PropertyOrder(70)
        ]
        public TreatmentMaxVolumeSettings SelectionFellingVolume
        {
            get { return _selectionFellingVolume; }
            set
            {
                if (value != _selectionFellingVolume)
                {
                    TreatmentMaxVolumeSettings oldVal = _selectionFellingVolume;
                    _selectionFellingVolume = value;
                    NotifyPropertyChanged(oldVal, value, "SelectionFellingVolume");
                }
            }
        }

        #endregion

        #region Priority Function
        /// <summary>
        /// Gets or sets the probability to skip a prioritized treatment unit for thinning and final felling. 0 = don't skip
        /// </summary>
        [
            Category(_PRIORITY_FUNCTION_CATEGORY),
            Description("Probability to skip a prioritized treatment unit for thinning and final felling. 0: Don't skip."),
            DefaultValue(0.0),
            DisplayName("Probability to skip"),
            PropertyOrder(10),
            TypeConverter(typeof(PercentTypeConverter))
        ]
        public double ProbabilitySkipPrioritizedTreatmentUnit
        {
            get { return _probabilitySkip; }
            set
            {
                // Negative probabilities are rejected with an exception. Values above 1 are
                // clamped to 1 on the next line, so 1.7 is stored as 1.0.
                if (value < 0) throw new ArgumentOutOfRangeException("Value must be greater or equal to 0");
                ChangeProperty(ref _probabilitySkip, Math.Min(1.0, value), "ProbabilitySkipPrioritizedTreatmentUnit");
            }
        }

        /// <summary>
        /// Gets or sets the cleaning priority.
        /// </summary>
        [
        Category(_PRIORITY_FUNCTION_CATEGORY),
        Description(
            "Settings for prioritizing cleaning.\r\nPriority = rec stems + Alfa * siteindex + Beta * meanheight + Gamma * prop deciduous."
            ),
        ObjectDefaultValues(typeof (CleaningPriority), .015, -.05, .15),
        DisplayName("Priority Function Cleaning"),
        PropertyOrder(20)
        ]
        public CleaningPriority CleaningPriority
        {
            get { return _cleaningPriority; }
            set
            {
                if (value != _cleaningPriority)
                {
                    CleaningPriority oldVal = _cleaningPriority;
                    _cleaningPriority = value;
                    NotifyPropertyChanged(oldVal, value, "CleaningPriority");
                }
            }
        }

        /// <summary>
        /// Gets or sets the thinning priority.
        /// </summary>
        [
        Category(_PRIORITY_FUNCTION_CATEGORY),
        Description(
            "Settings for prioritizing thinning.\r\nPriority = ((current basalarea - rec basalarea) / (max basalarea - rec basalarea)) " +
            "\r\n + Alfa * dominant height + Beta * siteindex + Gamma * prop deciduous." +
            "\r\nIf below DeciduousLimit coefficient Gamma1 will be used, otherwise coefficient Gamma2 will be used"),
        ObjectDefaultValues(typeof (ThinningPriority), -.01, .01, 0, .1, .7),
        DisplayName("Priority Function Thinning"),
        PropertyOrder(30)
        ]
        public ThinningPriority ThinningPriority
        {
            get { return _thinningPriority; }
            set
            {
                if (value != _thinningPriority)
                {
                    ThinningPriority oldVal = _thinningPriority;
                    _thinningPriority = value;
                    NotifyPropertyChanged(oldVal, value, "ThinningPriority");
                }
            }
        }

        /// <summary>
        /// Gets or sets the function to use for prioritizing final felling
        /// </summary>
        [
        Category(_PRIORITY_FUNCTION_CATEGORY),
        Description("Function to use for prioritizing final felling"),
        DefaultValue(ClearcutPriorityFunction.VolumeGrowthPercentage),
        DisplayName("Priority Function Final Felling"),
        PropertyOrder(40)
        ]
        public ClearcutPriorityFunction ClearcutPriority
        {
            get { return _finalFellingPriority; }
            set
            {
                if (value != _finalFellingPriority)
                {
                    ClearcutPriorityFunction oldVal = _finalFellingPriority;
                    _finalFellingPriority = value;
                    NotifyPropertyChanged(oldVal, value, "ClearcutPriority");
                }
            }
        }

        /// <summary>
        /// Gets or sets the fertilization priority.
        /// </summary>
        [
        Category(_PRIORITY_FUNCTION_CATEGORY),
        Description(
            "Settings for prioritizing fertilization.\r\nPriority = Alfa * annual growth + Beta * standage + Gamma * dg"),
        ObjectDefaultValues(typeof (FertilizationPriority), 1.0, 5e-2, 0.0),
        DisplayName("Priority Function Fertilization"),
        PropertyOrder(50)
        ]
        public FertilizationPriority FertilizationPriority
        {
            get { return _fertilizationPriority; }
            set
            {
                if (value != _fertilizationPriority)
                {
                    FertilizationPriority oldVal = _fertilizationPriority;
                    _fertilizationPriority = value;
                    NotifyPropertyChanged(oldVal, value, "FertilizationPriority");
                }
            }
        }
        #endregion

        #region Regeneration
        /// <summary>
        /// Gets or sets the max mean height plantation.
        /// </summary>
        [
        Description("Max mean height of existing trees before beginning plantation (m)"),
        Category(_REGENERATION_CATEGORY),
        DefaultValue(2.0)
        ]
        public double MaxMeanHeightPlantation
        {
            get { return _maxMeanHeightPlantation; }
            set { ChangeProperty(ref _maxMeanHeightPlantation, (value), "MaxMeanHeightPlantation"); }
        }

        #endregion

        #region Cleaning

        /// <summary>
        /// Gets or sets the cleaning max area.
        /// </summary>
        [
        Description(
            "Maximum area to perform cleaning on. If Max Annual Area is not set for period (or is negative or zero), cleaning is restricted by Max Annual Proportion"
            ),
        Category(_CLEANING_CATEGORY),
        ObjectDefaultValues(typeof (TreatmentMaxAreaSettings), 0.75)
        ]
        public TreatmentMaxAreaSettings CleaningArea
        {
            get { return _cleaningArea; }
            set
            {
                if (value != _cleaningArea)
                {
                    TreatmentMaxAreaSettings oldVal = _cleaningArea;
                    _cleaningArea = value;
                    NotifyPropertyChanged(oldVal, value, "CleaningArea");
                }
            }
        }

        #endregion

        #region Fertilization

        /// <summary>
        /// Gets or sets the fertilization max area.
        /// </summary>
        [
        Description(
            "Maximum area fertilization area for each period. If Max Annual Area is not set for period (or is negative or zero), fertilization is restricted by Max Annual Proportion"
            ),
        Category(_FERTILIZATION_CATEGORY),
        ObjectDefaultValues(typeof (TreatmentMaxAreaSettings), 0.0),
        DisplayName("Fertilization Area")
        ]
        public TreatmentMaxAreaSettings FertilizationArea
        {
            get { return _fertilizationArea; }
            set
            {
                if (value != _fertilizationArea)
                {
                    TreatmentMaxAreaSettings oldVal = _fertilizationArea;
                    _fertilizationArea = value;
                    NotifyPropertyChanged(oldVal, value, "FertilizationArea");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max relative age for fertilization.
        /// </summary>
        [
        Description("Max relative age for fertilization"),
        Category(_FERTILIZATION_CATEGORY),
        DefaultValue(1.2),
        DisplayName("Max Relative Age Fert.")
        ]
        public double MaxRelativeAgeFertilization
        {
            get { return _maxRelativeAgeFertilization; }
            set { ChangeProperty(ref _maxRelativeAgeFertilization, value, "MaxRelativeAgeFertilization"); }
        }

        /// <summary>
        /// Gets or sets the min time between fertilizations.
        /// </summary>
        [
        DefaultValue(10),
        Description("Min time between fertilizations (years)"),
        Category(_FERTILIZATION_CATEGORY)
        ]
        public int MinIntervalFertilizations
        {
            get { return _minIntervalFertalization; }
            set { ChangeProperty(ref _minIntervalFertalization, (value), "MinIntervalFertilizations"); }
        }

        /// <summary>
        /// Gets or sets the min time between cuttings and fertilizations. 
        /// </summary>
        [
        DefaultValue(10),
        Description("Min time between cutting treatment and fertilization (years)"),
        Category(_FERTILIZATION_CATEGORY)
        ]
        public int MinIntervalTreatment
        {
            get { return _minIntervalTreatment; }
            set { ChangeProperty(ref _minIntervalTreatment, (value), "MinIntervalTreatment"); }
        }

        /// <summary>
        /// Gets or sets the max amount of fertilizer in a rotationperiod.
        /// </summary>
        [
        DefaultValue(450),
        Description("Max amount of nitrogen during a rotation period "),
        Category(_FERTILIZATION_CATEGORY)
        ]
        public int MaxAmountFertilization
        {
            get { return _maxAmountFertilization; }
            set { ChangeProperty(ref _maxAmountFertilization, (value), "MaxAmountFertilization"); }
        }

        #endregion

        #region Intensive Fertilization
        /// <summary>
        /// Gets or sets the intensive fertilization max area.
        /// </summary>
        [
        Description(
            "Maximum area that can be fertilized intensively. If Max Annual Area is not set for period (or is negative or zero), cleaning is restricted by Max Annual Proportion"
            ),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY),
        ObjectDefaultValues(typeof (TreatmentMaxAreaSettings), 0.0),
        DisplayName("Intensive Fertilization Area")
        ]
        public TreatmentMaxAreaSettings IntensiveFertilizationArea
        {
            get { return _intensiveFertilizationArea; }
            set
            {
                if (value != _intensiveFertilizationArea)
                {
                    TreatmentMaxAreaSettings oldVal = _intensiveFertilizationArea;
                    _intensiveFertilizationArea = value;
                    NotifyPropertyChanged(oldVal, value, "IntensiveFertilizationArea");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min number of stems for intensive fertilization
        /// </summary>
        [
        Description("Minimum number of stems/ha for intensive fertilization"),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY),
        DefaultValue(1500)
        ]
        public int MinNoOfStemsIntensiveFertilization
        {
            get { return _minNoOfStemsIntensiveFertilization; }
            set { ChangeProperty(ref _minNoOfStemsIntensiveFertilization, value, "MinNoOfStemsIntensiveFertilization"); }
        }

        /// <summary>
        /// Gets or sets the min and max mean height for allowing intensive fertilization.
        /// </summary>
        [
        Description("Minimum and maximum mean height for allowing fertilization, m"),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY),
        ObjectDefaultValues(typeof (MinMax), 2.0, 4.0)
        ]
        public MinMax MeanHeightIntensiveFertilization
        {
            get { return _meanHeightIntensiveFertilization; }
            set
            {
                if (value != _meanHeightIntensiveFertilization)
                {
                    MinMax oldVal = _meanHeightIntensiveFertilization;
                    _meanHeightIntensiveFertilization = value;
                    NotifyPropertyChanged(oldVal, value, "MeanHeightIntensiveFertilization");
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum spruce proportion for intensive fertilization.
        /// </summary>
        [
        Description("Min spruce proportion (% of basal area)"),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY),
        DefaultValue(0.8),
        TypeConverter(typeof (PercentTypeConverter))
        ]
        public double MinSpruceProportionIntensiveFertilization
        {
            get { return _minSpruceProportionIntensiveFertilization; }
            set
            {
                ChangeProperty(ref _minSpruceProportionIntensiveFertilization, value,
                    "MinSpruceProportionIntensiveFertilization");
            }
        }

        /// <summary>
        /// Gets or sets the number of rec stems after cleaning for intensive fertlization
        /// </summary>
        [
        Description("Number of stems to remain after cleaning for intensive fertilization"),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY),
        DefaultValue(1800)
        ]
        public int RecStemsAfterCleaningIntensiveFertilization
        {
            get { return _recStemsAfterCleaningIntensiveFertilization; }
            set
            {
                ChangeProperty(ref _recStemsAfterCleaningIntensiveFertilization, value,
                    "RecStemsAfterCleaningIntensiveFertilization");
            }
        }

        /// <summary>
        /// Gets or sets the number of plants (spruce) for intensive fertilization.
        /// </summary>
        [
        Description("Number of spruce stems/ha to plant for intensive fertilization"),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY),
        DefaultValue(2200)
        ]
        public int NoOfPlantsIntensiveFertilization
        {
            get { return _noOfPlantsIntensiveFertilization; }
            set { ChangeProperty(ref _noOfPlantsIntensiveFertilization, value, "NoOfPlantsIntensiveFertilization"); }
        }

        [
        Description("Max site index for allowing intensive fertilization"),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY),
        ObjectDefaultValues(typeof (IntensiveFertilizationSiteIndexSettings), 26, 30, 34),
        DisplayName("Max site index (spruce)")
        ]
        public IntensiveFertilizationSiteIndexSettings SiteIndexIntensiveFertilization
        {
            get { return _intensiveFertilizationSiteIndexSettings; }
            set
            {
                if (value != _intensiveFertilizationSiteIndexSettings)
                {
                    // The old nested object is unhooked before it is replaced, so it stops
                    // forwarding its edits as changes of this table. The new one is hooked
                    // afterwards, so edits inside it surface through this table's notifications.
                    RemoveEventHandlers(_intensiveFertilizationSiteIndexSettings);
                    IntensiveFertilizationSiteIndexSettings oldVal = _intensiveFertilizationSiteIndexSettings;
                    _intensiveFertilizationSiteIndexSettings = value;
                    NotifyPropertyChanged(oldVal, value, "SiteIndexIntensiveFertilization");
                    AddEventHandlers(_intensiveFertilizationSiteIndexSettings);
                }
            }
        }

        [
        Description("Use breeding when performing intensive fertilization"),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY),
        DefaultValue(true),
        DisplayName("Use breeding in intensive fertilization")
        ]
        public bool UseBreedingIntensiveFertilization
        {
            get { return _useBreedingFertilization; }
            set { ChangeProperty(ref _useBreedingFertilization, value, "UseBreedingIntensiveFertilization"); }
        }

        /// <summary>
        /// Gets or sets the min time between fertilizations (years) when in established phase.
        /// </summary>
        [
        DefaultValue(10),
        Description("Min time between intensive fertilizations when in established phase (years)"),
        Category(_INTENSIVE_FERTILIZATION_CATEGORY)
        ]
        public int MinIntervalIntensiveFertilizations
        {
            get { return _minIntervalIntensiveFertalization; }
            set
            {
                // Intervals below 5 years are raised to 5 rather than rejected. For example, 3 is
                // stored as 5.
                if (value < 5)
                {
                    value = 5;
                }
                ChangeProperty(ref _minIntervalIntensiveFertalization, (value), "MinIntervalIntensiveFertilizations");
            }
        }
        #endregion

        #region Thinning

        /// <summary>
        /// Gets or sets the share of stand that are extracted (will deliver though is not specifying which in what tree part and extraction method)
        /// </summary>
        [
        Description(
            "Maximum share of total thinning area (where extraction is allowed), where harvest residues will be extracted, %"
            ),
        Category(_THINNING_CATEGORY),
        DefaultValue(0.0),
        DisplayName("AreaExtentForestFuelThinning"),
        TypeConverter(typeof (PercentTypeConverter))
        ]
        public double AreaExtentForestFuel
        {
            get { return _areaExtentForestFuelThinning; }
            set
            {
                // The extent is clamped to [0,1]. For example, 1.5 becomes 1.0 and -0.2 becomes
                // 0.0. The Thinning flag is true whenever this value is above 0.
                value = HMath.MinMax(0, value, 1);
                ChangeProperty(ref _areaExtentForestFuelThinning, value, "AreaExtentForestFuel");
            }
        }

        

        /// <summary>
        /// Function to calculate thinning grade
        /// </summary>
        [
        Description("Thinning grade, applied in RegWise to calculate actual thinning grade with Thinning Guide result used as input variable and not directly."),
        DisplayName("Thinning Grade"),
        Category(_THINNING_CATEGORY),
        ObjectDefaultValues(typeof(ThinningGradeSettings), -0.25, 8.5)
        ]
        public ThinningGradeSettings ThinningGrade
        {
            get { return _thinningGradeSettings; }
            set
            {
                if (value != _thinningGradeSettings)
                {
                    ThinningGradeSettings oldVal = _thinningGradeSettings;
                    _thinningGradeSettings = value;
                    NotifyPropertyChanged(oldVal, value, "ThinningGrade");
                }
            }
        }

        /// <summary>
        /// Gets or sets forced thintning flag (if true, selectionthinning will be forced)
        /// </summary>
        [
        Description("True to enforce thinning, else false"),
        Category(_THINNING_CATEGORY),
        DefaultValue(false),
        DisplayName("Enforce Thinning")
        ]
        public bool EnforceThinning
        {
            get { return _enforceThinning; }
            set
            {
                if (value != _enforceThinning)
                {
                    bool old = _enforceThinning;
                    _enforceThinning = value;
                    ChangeProperty(ref old, value, "EnforceThinning");
                }
            }
        }

        /// <summary>
        /// Gets or sets the enforced thinning.
        /// </summary>
        [
        DisplayName("Enforced Thinning Proportions"),
        Description("Proportion of area and volume to enforce thinning on."),
        Category(_THINNING_CATEGORY),
        ObjectDefaultValues(typeof (EnforcedThinningShareSettings), 0.5)
        ]
        public EnforcedThinningShareSettings EnforcedThinningShare
        {
            get { return _enforcedThinning; }
            set
            {
                if (value != _enforcedThinning)
                {
                    // Same handler swap as for the site index settings, so edits inside the
                    // distribution or share surface as changes of this table.
                    RemoveEventHandlers(_enforcedThinning);
                    EnforcedThinningShareSettings oldVal = _enforcedThinning;
                    _enforcedThinning = value;
                    NotifyPropertyChanged(oldVal, value, "EnforcedThinningShare");
                    AddEventHandlers(_enforcedThinning);
                }
            }
        }

        /// <summary>
        /// Gets or sets the enforced thinning grade.
        /// </summary>
        [
        Category(_THINNING_CATEGORY),
        Description("Coefficients for thinning grade function used at enforced thinning"),
        ObjectDefaultValues(typeof (EnforcedThinningGradeSettings), 0.3, 1.0, 0.25)
        ]
        public EnforcedThinningGradeSettings EnforcedThinningGrade
        {
            get { return _enforcedThinningGrade; }
            set
            {
                if (value != _enforcedThinningGrade)
                {
                    // Same handler swap, so editing a, b1 or b2 surfaces as a change of this
                    // table.
                    RemoveEventHandlers(_enforcedThinningGrade);
                    EnforcedThinningGradeSettings oldVal = _enforcedThinningGrade;
                    _enforcedThinningGrade = value;
                    NotifyPropertyChanged(oldVal, value, "EnforcedThinningGrade");
                    AddEventHandlers(_enforcedThinningGrade);
                }
            }
        }

        #endregion

        #region Selection felling

        /// <summary>
        /// Gets or sets the share of stand that are extracted (will deliver though is not specifying which in
        /// what tree part and extraction method)
        /// </summary>
        [
        Description(
            "Maximum share of total selection area (where extraction is allowed), where harvest residues will be extracted, %"
            ),
        Category(_SELECTION_CATEGORY),
        DefaultValue(0.0),
        DisplayName("AreaExtentForestFuelSelection"),
        TypeConverter(typeof (PercentTypeConverter))
        ]
        public double AreaExtentForestFuelSelection
        {
            get { return _areaExtentForestFuelSelection; }
            set
            {
                // The extent is clamped to [0,1]. The Selection flag is derived from this value
                // being above 0.
                value = HMath.MinMax(0.0, value, 1);
                ChangeProperty(ref _areaExtentForestFuelSelection, value, "AreaExtentForestFuelSelection");
            }
        }

        /// <summary>
        /// Gets or sets the min interval between selections
        /// </summary>
        [
        Description("Minimum no of periods between any two selections, periods"),
        Category(_SELECTION_CATEGORY),
        DefaultValue(0),
        DisplayName("Min Time Between Two Selections")
        ]
        public int MinIntervalSelections
        {
            get { return _minIntervalSelections; }
            set
            {
                if (value < 0)
                {
                    // Negative intervals are rejected with an exception. Zero allows selections in
                    // consecutive periods.
                    throw new ArgumentOutOfRangeException("value", "MinIntervalSelections must be >= 0");
                }
                ChangeProperty(ref _minIntervalSelections, value, "MinIntervalSelections");
            }
        }
        #endregion

        #region Final Felling

        /// <summary>
        /// Gets or sets the share of stand that are extracted (will deliver though is not specifying which in what tree part and extraction method)
        /// </summary>
        [
        Description("Maximum proportion of the potential final felling area where harvest residues will be extracted, %"),
        Category(_FINAL_FELLING_CATEGORY),
        DefaultValue(0.0),
        TypeConverter(typeof (PercentTypeConverter))
        ]
        public double AreaExtentForestFuelFF
        {
            get { return _areaExtentForestFuelFF; }
            set
            {
                // The extent is clamped to [0,1]. The FinalFelling flag is derived from this value
                // being above 0.
                value = HMath.MinMax(0.0, value, 1);
                ChangeProperty(ref _areaExtentForestFuelFF, value, "AreaExtentForestFuelFF");
            }
        }

        /// <summary>
        /// Gets or sets the share of stand that are extracted (will deliver though is not specifying which in what tree part and extraction method)
        /// </summary>
        [
        Description("Maximum proportion of the potential final felling area where stumps will be extracted, %"),
        Category(_FINAL_FELLING_CATEGORY),
        DefaultValue(0.0),
        TypeConverter(typeof (PercentTypeConverter))
        ]
        public double AreaExtentStump
        {
            get { return _areaExtentStump; }
            set
            {
                // The stump extent is clamped to [0,1], like the residue extents.
                value = HMath.MinMax(0.0, value, 1);
                ChangeProperty(ref _areaExtentStump, value, "AreaExtentStump");
            }
        }

        /// <summary>
        /// Gets or sets the min relative age for final felling
        /// </summary>
        [
        Description("Min relative age for final felling"),
        Category(_FINAL_FELLING_CATEGORY),
        DefaultValue(0.9)
        ]
        public double MinRelativeAgeFinalFelling
        {
            get { return _minRelativeAgeFinalFelling; }
            set { ChangeProperty(ref _minRelativeAgeFinalFelling, value, "MinRelativeAgeFinalFelling"); }
        }

        /// <summary>
        /// Gets or sets forced clear cut
        /// </summary>
        [
        Description("True to enforce Final Felling, else false"),
        Category(_FINAL_FELLING_CATEGORY),
        DefaultValue(false)
        ]
        public bool EnforceFinalFelling
        {
            get { return _enforceFinalFelling; }
            set { ChangeProperty(ref _enforceFinalFelling, value, "EnforceFinalFelling"); }
        }

        /// <summary>
        /// Gets or sets the enforced final felling settings
        /// </summary>
        [
        Description("Restrictions for enforcing Final Felling"),
        Category(_FINAL_FELLING_CATEGORY),
        ObjectDefaultValues(typeof (EnforcedFinalFellingShareSettings), 0.35)
        ]
        public EnforcedFinalFellingShareSettings EnforcedFinalFellingShare
        {
            get { return _enforcedFinalFelling; }
            set
            {
                if (value != _enforcedFinalFelling)
                {
                    // Same handler swap, so edits of the final felling share or its distribution
                    // surface as changes of this table.
                    RemoveEventHandlers(_enforcedFinalFelling);
                    EnforcedFinalFellingShareSettings oldVal = _enforcedFinalFelling;
                    _enforcedFinalFelling = value;
                    NotifyPropertyChanged(oldVal, value, "EnforcedFinalFellingShare");
                    AddEventHandlers(_enforcedFinalFelling);
                }
            }
        }

        #endregion

        #region Biofuel

        [
        Description(
            "True if biofuel should be extracted during thinning "),
        Category(_PROGRAMRESTRICTIONS_FOREST_FUEL),
        Browsable(false)
        ]
        public bool Thinning
        {
            // This flag has no setter and follows the thinning area extent. Extraction is on
            // exactly when the extent is above 0.
            get { return _areaExtentForestFuelThinning > 0; }
        }

        

        [
        Description(
            "True if biofuel should be extracted during selection felling "),
        Category(_PROGRAMRESTRICTIONS_FOREST_FUEL),
        DefaultValue(false),
        Browsable(false)
        ]
        public bool Selection
        {
            // This flag is derived from the selection extent being above 0 and cannot be set
            // directly.
            get { return _areaExtentForestFuelSelection > 0; }
        }

        

        [
        Description("True if biofuel should be extracted during final felling "),
        Category(_PROGRAMRESTRICTIONS_FOREST_FUEL),
        Browsable(false)
        ]
        public bool FinalFelling
        {
            // This flag is derived from the final felling extent being above 0 and cannot be set
            // directly.
            get { return _areaExtentForestFuelFF > 0; }
        }

        

        #endregion

        protected override IList<string> GetCategoryNamesToHide()
        {
            // Each management system hides the categories it does not use. Cutting hides selection
            // felling, and Selection hides thinning and final felling.
            if (_treatmentManagement == TreatmentManagement.EvenAged)
            {
                return new[] { _SELECTION_CATEGORY };
            }
            if (_treatmentManagement == TreatmentManagement.Continuous)
            {
                return new[] { _THINNING_CATEGORY, _FINAL_FELLING_CATEGORY };
            }
            // Without management, only program restrictions and regeneration remain visible.
            if (_treatmentManagement == TreatmentManagement.Unmanaged)
            {
                return new[]
                {
                    _HARVESTLEVELS_CATEGORY,
                    _PRIORITY_FUNCTION_CATEGORY,
                    _CLEANING_CATEGORY,
                    _FERTILIZATION_CATEGORY,
                    _INTENSIVE_FERTILIZATION_CATEGORY,
                    _THINNING_CATEGORY,
                    _SELECTION_CATEGORY,
                    _FINAL_FELLING_CATEGORY,
                    _PROGRAMRESTRICTIONS_FOREST_FUEL
                };
            }
            // Checkerboard and any other system fall back to the base list of hidden categories.
            return base.GetCategoryNamesToHide();
        }

        protected override IList<string> GetPropertyNamesToHide()
        {
            // The base list is copied so that this method can append to it without changing it.
            List<string> propertyNamesToHide = new List<string>(base.GetPropertyNamesToHide());

            // Hide final felling when no enforced
            if (!_enforceFinalFelling) { propertyNamesToHide.Add("EnforcedFinalFellingShare"); }

            // The enforced thinning share and grade are shown only while EnforceThinning is true.
            if (!_enforceThinning)
            {
                propertyNamesToHide.Add("EnforcedThinningShare");
                propertyNamesToHide.Add("EnforcedThinningGrade");
            }
            if (_treatmentManagement == TreatmentManagement.EvenAged)
            {
                propertyNamesToHide.Add("Selection");
            }
            if (_treatmentManagement == TreatmentManagement.Continuous)
            {
                propertyNamesToHide.Add("Thinning");
                propertyNamesToHide.Add("FinalFelling");
                propertyNamesToHide.Add("ThinningPriority");
                propertyNamesToHide.Add("ClearcutPriority");
            }
            if (_treatmentManagement == TreatmentManagement.Unmanaged)
            {
                propertyNamesToHide.Add("Selection");
            }
            // The separate checkerboard results option is shown only for the Checkerboard
            // management system.
            if (_treatmentManagement != TreatmentManagement.Checkerboard)
            {
                propertyNamesToHide.Add("CheckerboardKeepAsSeparate");
            }
            // If nothing was added and the base list is empty, the base result is returned instead
            // of an empty array.
            if (propertyNamesToHide.Count > 0)
            {
                return propertyNamesToHide.ToArray();
            }

            return base.GetPropertyNamesToHide();
        }

        /// <summary>
        /// This is the version number of this control table's layout.
        /// </summary>
        public override int GetLatestVersion()
        {
            return 1;
        }

        #region Support classes

        /// <summary>
        /// Defines various properties on the maximum area an action can be applied to.
        /// </summary>
        [Serializable]
        [TypeConverter(typeof (DefaultValueObjectConverter))]
        public class TreatmentMaxAreaSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private BindingList<double> _maxAnnualArea;
            private double _maxProportion;

            /// <summary>
            /// Initializes a new instance of the <see cref="TreatmentMaxAreaSettings"/> class.
            /// </summary>
            /// <param name="maxProportion">The max proportion.</param>
            public TreatmentMaxAreaSettings(double maxProportion)
            {
                _maxAnnualArea = new BindingList<double>();
                _maxProportion = maxProportion;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="TreatmentMaxAreaSettings"/> class.
            /// </summary>
            /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
            /// <param name="context">The destination (<see cref="StreamingContext" />) for this serialization.</param>
            protected TreatmentMaxAreaSettings(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    // The stored key is "_maxArea", not the field name. Renaming it would stop
                    // existing serialized data from loading. The key must be present, since the
                    // array is read without a null check.
                    double[] array = info.GetValue("_maxArea", typeof (double[])) as double[];
                    this._maxAnnualArea = new BindingList<double>();
                    for (int i = 0; i < array.Length; i++)
                    {
                        this._maxAnnualArea.Add(array[i]);
                    }
                    this._maxProportion = (double)info.GetValue("_maxProportion", typeof (double));
                }
            }

            /// <summary>
            /// Gets or sets a binding list containing max area for each time step.
            /// </summary>
            [
            Description("Maximum area to perform treatment on per year, ha"),
            Editor(typeof (NumericListEditor), typeof (UITypeEditor)),
            DisplayName("Max Annual Area")
            ]
            public BindingList<double> MaxAnnualArea
            {
                get { return _maxAnnualArea; }
                set
                {
                    if (value != _maxAnnualArea)
                    {
                        BindingList<double> oldValue = _maxAnnualArea;
                        _maxAnnualArea = value;
                        NotifyPropertyChanged(oldValue, value, "MaxAnnualArea");
                    }
                }
            }

            /// <summary>
            /// Gets or sets the max fraction of the potential area that can be reached.
            /// </summary>
            [
            Description(
                "Max proportion (%) of the potential area that will be treated. For example, 90 % for cleaning means that at most 90 % of the possible cleaning area will be cleaned."
                ),
            TypeConverter(typeof (PercentTypeConverter)),
            DisplayName("Max Area Proportion")
            ]
            public double MaxProportion
            {
                get { return _maxProportion; }
                set
                {
                    // The proportion is clamped to [0,1]. For example, 1.2 is stored as 1.0 and
                    // -0.1 as 0.0.
                    double newValue = HMath.MinMax(0, value, 1);
                    ChangeProperty(ref _maxProportion, newValue, "MaxProportion");
                }
            }

            #region base overrides

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                return Properties.Resources.ControlTableNestedPropertyText_Expand_node_to_edit;
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                // Equality is by value: the same number of annual areas with exactly equal
                // elements in the same order, and an equal proportion.
                if (!(obj is TreatmentMaxAreaSettings)) return false;

                // binding lists
                if (this._maxAnnualArea.Count != ((TreatmentMaxAreaSettings)obj)._maxAnnualArea.Count) return false;
                bool listIdentical = true;
                for (int i = 0; i < this._maxAnnualArea.Count; i++)
                {
                    if (this._maxAnnualArea[i] != ((TreatmentMaxAreaSettings)obj)._maxAnnualArea[i])
                    {
                        listIdentical = false;
                        break;
                    }
                }
                if (!listIdentical) return false;

                return this._maxProportion.Equals(((TreatmentMaxAreaSettings)obj).MaxProportion);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
            /// </returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            #endregion

            #region ICloneable Members

            /// <summary>
            /// Makes a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public TreatmentMaxAreaSettings Clone()
            {
                // MemberwiseClone shares the BindingList, so a fresh list is built below. Clearing
                // handlers keeps the copy from notifying the original's subscribers.
                TreatmentMaxAreaSettings newSettings = (TreatmentMaxAreaSettings)this.MemberwiseClone();
                newSettings.ClearEventHandlers();
                if (this._maxAnnualArea != null)
                {
                    newSettings._maxAnnualArea = new BindingList<double>(new List<double>(this._maxAnnualArea));
                }
                return newSettings;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }

            #endregion

            #region ISerializable Members

            /// <summary>
            /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/></PermissionSet>
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    // The list is written as a plain double[] under "_maxArea", which is what the
                    // serialization constructor reads back.
                    double[] array = new double[this._maxAnnualArea.Count];
                    this._maxAnnualArea.CopyTo(array, 0);
                    info.AddValue("_maxArea", array);
                    info.AddValue("_maxProportion", this._maxProportion, typeof (double));
                }
            }

            #endregion
        }

        
        /// <summary>
        /// Settings for enforcing final felling
        /// </summary>
        [Serializable]
        [TypeConverter(typeof (DefaultValueObjectConverter))]
        public class EnforcedFinalFellingShareSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private EnforcedFinalFellingDistribution _classDistribution;
            private double _maxProportionVolume;

            /// <summary>
            ///.ctor
            /// </summary>
            /// <param name="maxProportion"></param>
            public EnforcedFinalFellingShareSettings(double maxProportion)
                : this(maxProportion, new EnforcedFinalFellingDistribution()) { }

            /// <summary>
            /// .ctor
            /// </summary>
            /// <param name="maxProportion"></param>
            /// <param name="distribution"></param>
            public EnforcedFinalFellingShareSettings(double maxProportion, EnforcedFinalFellingDistribution distribution)
            {
                _classDistribution = distribution;
                _maxProportionVolume = maxProportion;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="EnforcedFinalFellingShareSettings"/> class.
            /// </summary>
            /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
            /// <param name="context">The destination (<see cref="StreamingContext" />) for this serialization.</param>
            protected EnforcedFinalFellingShareSettings(SerializationInfo info, StreamingContext context)
            {
                // Get version info
                int version = 0;
                // Data without a "Version" entry is read as version 0. No case handles version 0,
                // so both fields keep their defaults (0 and null).
                if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
                {
                    version = info.GetInt32("Version");
                }

                using (var reader = SerializationReader.GetReader(info))
                {
                    switch (version)
                    {
                        case 1:
                            // The read order, the double followed by the distribution object, must
                            // match the write order in GetObjectData.
                            _maxProportionVolume = reader.ReadDouble();
                            _classDistribution = (EnforcedFinalFellingDistribution) reader.ReadObject();
                            break;
                    }
                }
            }

            /// <summary>
            /// Distribution of the max proportion over relative ages and reformwater trumm.
            /// </summary>
            [
            Description("The maximum share of area distributed over relative age, in percentage."),
            Editor(typeof (EnforcedFinalFellingSettingsEditor), typeof (UITypeEditor))
            ]
            public EnforcedFinalFellingDistribution Distribution
            {
                get { return _classDistribution; }
                set
                {
                    if (value != _classDistribution)
                    {
                        _classDistribution = value;
                        NotifyPropertyChanged("EnforcedFinalFellingDistribution");
                    }
                }
            }

            /// <summary>
            /// Gets or sets the max proportion.
            /// </summary>
            [
            TypeConverter(typeof (PercentTypeConverter)),
            Description("Max proportion of total final felling volume to enforce final felling on, in percentage.")
            ]
            public double MaxProportion
            {
                get { return _maxProportionVolume; }
                set
                {
                    ChangeProperty(ref _maxProportionVolume, value, "MaxProportion");
                }
            }

            #region Base overrides

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                return Properties.Resources.ControlTableNestedPropertyText_Expand_node_to_edit;
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                if (!(obj is EnforcedFinalFellingShareSettings)) return false;
                // The distributions are compared with Equals, so two shares are equal only if both
                // the distribution and the proportion match.
                if (!this._classDistribution.Equals(((EnforcedFinalFellingShareSettings)obj)._classDistribution)) return false;
                return this._maxProportionVolume.Equals(((EnforcedFinalFellingShareSettings)obj).MaxProportion);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
            /// </returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            #endregion

            #region Implementation of ICloneable

            /// <summary>
            /// Makes a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public EnforcedFinalFellingShareSettings Clone()
            {
                // After ClearEventHandlers, the Distribution setter replaces the shared reference
                // with a private copy, and its notification reaches no subscriber.
                var result = (EnforcedFinalFellingShareSettings)this.MemberwiseClone();
                result.ClearEventHandlers();
                result.Distribution = Distribution.Clone();
                return result;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }

            /// <summary>
            /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/></PermissionSet>
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // The version written here must have a matching case in the serialization
                // constructor, or the data will not be read back.
                info.AddValue("Version", 1);
                using (var writer = SerializationWriter.GetWriter())
                {
                    writer.Write(_maxProportionVolume);
                    writer.WriteObject(_classDistribution);
                    writer.AddToInfo(info);
                }
            }
            #endregion
        }

        
        /// <summary>
        /// Defines enforced thinning criterias. Will force thinnings within all thinning grades, 
        /// as well as exclude all treatment units where any single value is not within limits.
        /// </summary>
        [Serializable]
        [TypeConverter(typeof (DefaultValueObjectConverter))]
        public class EnforcedThinningShareSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private EnforcedThinningDistribution _classDistribution;
            private double _maxProportionVolume;

            /// <summary>
            ///.ctor
            /// </summary>
            /// <param name="maxProportion"></param>
            public EnforcedThinningShareSettings(double maxProportion)
                : this(maxProportion, new EnforcedThinningDistribution()) { }

            /// <summary>
            /// .ctor
            /// </summary>
            /// <param name="maxProportion"></param>
            /// <param name="distribution"></param>
            public EnforcedThinningShareSettings(double maxProportion, EnforcedThinningDistribution distribution)
            {
                _classDistribution = distribution;
                _maxProportionVolume = maxProportion;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="EnforcedThinningShareSettings"/> class.
            /// </summary>
            /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
            /// <param name="context">The destination (<see cref="StreamingContext" />) for this serialization.</param>
            protected EnforcedThinningShareSettings(SerializationInfo info, StreamingContext context)
            {
                // Get version info
                int version = 0;
                // Same versioning scheme as the final felling share: without a "Version" entry
                // nothing is read and both fields keep their defaults.
                if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
                {
                    version = info.GetInt32("Version");
                }

                using (var reader = SerializationReader.GetReader(info))
                {
                    switch (version)
                    {
                        case 1:
                            // The read order must match GetObjectData: the double first, then the
                            // distribution.
                            _maxProportionVolume = reader.ReadDouble();
                            _classDistribution = (EnforcedThinningDistribution) reader.ReadObject();
                            break;
                    }
                }
            }

            /// <summary>
            /// Distribution of the max proportion over dominant height, relative age and RGD.
            /// </summary>
            [
            Description(
                "The maximum share of area distributed over dominant height, relative age and relative basal area difference (RGD), in percentage."
                ),
            Editor(typeof (EnforcedThinningSettingsEditor), typeof (UITypeEditor))
            ]
            public EnforcedThinningDistribution Distribution
            {
                get { return _classDistribution; }
                set
                {
                    if (value != _classDistribution)
                    {
                        _classDistribution = value;
                        NotifyPropertyChanged("EnforcedThinningDistribution");
                    }
                }
            }

            /// <summary>
            /// Gets or sets the max proportion.
            /// </summary>
            [
            TypeConverter(typeof (PercentTypeConverter)),
            Description("Max proportion of total thinning volume to enforce thinning on, in percentage.")
            ]
            public double MaxProportion
            {
                get { return _maxProportionVolume; }
                set
                {
                    ChangeProperty(ref _maxProportionVolume, value, "MaxProportion");
                }
            }

            #region Base overrides

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                return Properties.Resources.ControlTableNestedPropertyText_Click_to_Edit;
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                if (!(obj is EnforcedThinningShareSettings)) return false;
                if (!this._classDistribution.Equals(((EnforcedThinningShareSettings)obj)._classDistribution)) return false;
                return this._maxProportionVolume.Equals(((EnforcedThinningShareSettings)obj).MaxProportion);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
            /// </returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            #endregion

            #region Implementation of ICloneable

            /// <summary>
            /// Makes a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public EnforcedThinningShareSettings Clone()
            {
                // Same pattern as the final felling share: a private distribution copy, with no
                // subscribers inherited from the original.
                var result = (EnforcedThinningShareSettings)this.MemberwiseClone();
                result.ClearEventHandlers();
                result.Distribution = Distribution.Clone();
                return result;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }

            /// <summary>
            /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/></PermissionSet>
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("Version", 1);
                using (var writer = SerializationWriter.GetWriter())
                {
                    writer.Write(_maxProportionVolume);
                    writer.WriteObject(_classDistribution);
                    writer.AddToInfo(info);
                }
            }
            #endregion
        }

        /// <summary>
        /// Various settings for thinning grade/rajning
        /// </summary>
        [Serializable]
        [TypeConverter(typeof (DefaultValueObjectConverter))]
        public class EnforcedThinningGradeSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private double _a;
            private double _b1;
            private double _b2;

            /// <summary>
            ///.ctor
            /// </summary>
            /// <param name="a"></param>
            /// <param name="b1"></param>
            /// <param name="b2"></param>
            public EnforcedThinningGradeSettings(double a, double b1, double b2)
            {
                // The coefficients feed G% = 100*a(1 - b(1 - Gf/Gm)). With the defaults a = 0.3
                // and b1 = 1, Gf = 25 and Gm = 20 gives Gf >= Gm, so b = b1 and G% = 30 * (1 +
                // 0.25) = 37.5. With Gf = 16 and Gm = 20, b = b2 = 0.25 and G% = 30 * (1 - 0.05) =
                // 28.5.
                _a = a;
                _b1 = b1;
                _b2 = b2;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="EnforcedThinningGradeSettings"/> class.
            /// </summary>
            /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (<see cref="StreamingContext"/>) for this serialization.</param>
            protected EnforcedThinningGradeSettings(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    _a = (double) info.GetValue("_a", typeof (double));
                    _b1 = (double) info.GetValue("_b1", typeof (double));
                    _b2 = (double) info.GetValue("_b2", typeof (double));
                }
            }

            #region Public properties

            /// <summary>
            /// Thinning grade calculated according to 
            /// G% = 100*a(1 – b(1-Gf/Gm))
            /// Where G = thinning grade
            ///       Gf = basal area before thinning
            ///       Gm = max basal area according to thinning guide
            ///       a = user-defined normvalue
            ///       b = b1 if Gf &gt;= Gm
            ///       b = b2 if GF &lt; Gm
            /// </summary>
            [
            Description(
                "G% = 100*a(1 – b(1-Gf/Gm)), where G = thinning grade, Gf = basal area before thinning, and Gm = max basal area according to thinning guide. " +
                "a = user-defined normvalue, b = b1 if Gf >= Gm, b = b2 if GF < Gm"
                ),
            DefaultValue(0.3)
            ]
            public double a
            {
                get { return _a; }
                set { ChangeProperty(ref _a, value, "a"); }
            }

            /// <summary>
            /// Thinning grade calculated according to 
            /// G% = 100*a(1 – b(1-Gf/Gm))
            /// Where G = thinning grade
            ///       Gf = basal area before thinning
            ///       Gm = max basal area according to thinning guide
            ///       a = user-defined normvalue
            ///       b = b1 if Gf &gt;= Gm
            ///       b = b2 if GF &lt; Gm
            /// </summary>
            [
            Description(
                "G% = 100*a(1 – b(1-Gf/Gm)), where G = thinning grade, Gf = basal area before thinning, and Gm = max basal area according to thinning guide. " +
                "a = user-defined normvalue, b = b1 if Gf >= Gm, b = b2 if GF < Gm"
                ),
            DefaultValue(1.0)
            ]
            public double b1
            {
                get { return _b1; }
                set { ChangeProperty(ref _b1, value, "b1"); }
            }

            /// <summary>
            /// Thinning grade calculated according to 
            /// G% = 100*a(1 – b(1-Gf/Gm))
            /// Where G = thinning grade
            ///       Gf = basal area before thinning
            ///       Gm = max basal area according to thinning guide
            ///       a = user-defined normvalue
            ///       b = b1 if Gf &gt;= Gm
            ///       b = b2 if GF &lt; Gm
            /// </summary>
            [
            Description(
                "G% = 100*a(1 – b(1-Gf/Gm)), where G = thinning grade, Gf = basal area before thinning, and Gm = max basal area according to thinning guide. " +
                "a = user-defined normvalue, b = b1 if Gf >= Gm, b = b2 if GF < Gm"
                ),
            DefaultValue(0.25)
            ]
            public double b2
            {
                get { return _b2; }
                set { ChangeProperty(ref _b2, value, "b2"); }
            }
            #endregion

            #region base overrides

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                return String.Format("{0}; {1}; {2}", _a, _b1, _b2);
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                if (!(obj is EnforcedThinningGradeSettings)) return false;

                return _a.Equals(((EnforcedThinningGradeSettings) obj)._a) &&
                       _b1.Equals(((EnforcedThinningGradeSettings) obj)._b1) &&
                       _b2.Equals(((EnforcedThinningGradeSettings) obj)._b2);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
            /// </returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            #endregion

            #region ICloneable Members

            /// <summary>
            /// Makes a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public EnforcedThinningGradeSettings Clone()
            {
                var newSettings = (EnforcedThinningGradeSettings) MemberwiseClone();
                newSettings.ClearEventHandlers();
                return newSettings;
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            #endregion

            #region ISerializable Members

            /// <summary>
            /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/></PermissionSet>
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    info.AddValue("_a", _a, typeof (double));
                    info.AddValue("_b1", _b1, typeof (double));
                    info.AddValue("_b2", _b2, typeof (double));
                }
            }

        #endregion
    }

        /// <summary>
        /// Defines various settings for thinning grade/rajning.
        /// </summary>
        [Serializable]
        [TypeConverter(typeof (DefaultValueObjectConverter))]
        public class ThinningGradeSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private double _a;
            private double _b;

            /// <summary>
            ///.ctor
            /// </summary>
            /// <param name="a"></param>
            /// <param name="b"></param>
            public ThinningGradeSettings(double a, double b)
            {
                _a = a;
                _b = b;

            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ThinningGradeSettings"/> class.
            /// </summary>
            /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (<see cref="StreamingContext"/>) for this serialization.</param>
            protected ThinningGradeSettings(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    _a = (double) info.GetValue("_a", typeof (double));
                    _b = (double) info.GetValue("_b", typeof (double));

                }
            }

            #region Public properties

            /// <summary>
            /// Coefficient a for calculating lowest thinning grade. 
            /// U = A * dominantHeight + B
            /// where
            /// U               = thinning grade
            /// A               = coefficient for dominant height
            /// B               = userdefined minvalue
            /// </summary>
            [Description("Coefficient a for calculating lowest thinning grade. U = A * dominantHeight + B, where U = thinning grade, A = coefficient for dominant height, B = userdefined minvalue"), DefaultValue(-0.25)]
            public double A
            {
                get { return _a; }
                set
                {
                    // A must lie in [-0.5, 0]; the upper bound is double.Epsilon, so 0 itself is
                    // accepted. With the defaults A = -0.25 and B = 8.5, a dominant height of 20 m
                    // gives U = -0.25 * 20 + 8.5 = 3.5.
                    if (value < -0.5 || value > double.Epsilon)
                        throw new ArgumentOutOfRangeException("Value for A is not within allowed values [-0.5 - 0.0]");
                    ChangeProperty(ref _a, value, "A");
                }
            }

            /// <summary>
            /// Coefficient a for calculating lowest thinning grade. 
            /// U = A * dominantHeight + B
            /// where
            /// U               = thinning grade
            /// A               = coefficient for dominant height
            /// B               = userdefined minvalue
            /// </summary>
            [Description("Coefficient a for calculating lowest thinning grade. U = A * dominantHeight + B, where U = thinning grade, A = coefficient for dominant height, B = userdefined minvalue"), DefaultValue(8.5)]
            public double B
            {
                get { return _b; }
                set
                {
                    // B must lie in [4, 10]. Values outside this range throw, and the stored value
                    // is left unchanged.
                    if (value < 4.0 || value > 10)
                        throw new ArgumentOutOfRangeException("Value for B is not within allowed values [4.0 - 10.0]");
                    ChangeProperty(ref _b, value, "B");
                }
            }

            #endregion

            #region base overrides

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                return String.Format("{0}; {1}", _a, _b);
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                if (!(obj is ThinningGradeSettings)) return false;

                return _a.Equals(((ThinningGradeSettings) obj)._a) &&
                       _b.Equals(((ThinningGradeSettings) obj)._b);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
            /// </returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            #endregion

            #region ICloneable Members

            /// <summary>
            /// Makes a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public ThinningGradeSettings Clone()
            {
                var newSettings = (ThinningGradeSettings) MemberwiseClone();
                newSettings.ClearEventHandlers();
                return newSettings;
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            #endregion

            #region ISerializable Members

            /// <summary>
            /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/></PermissionSet>
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    info.AddValue("_a", _a, typeof (double));
                    info.AddValue("_b", _b, typeof (double));
                }
            }

            #endregion
        }

        /// <summary>
        /// Distribution vector for thinning shares.
        /// </summary>
        [Serializable]
        [TypeConverter(typeof (DefaultValueObjectConverter))]
        public class ThinningDistributionSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            #region Fields

            private double[] _thinningDist;

            #endregion

            #region Cosntructors

            public ThinningDistributionSettings(double[] thinningDist)
            {
                // The caller's array is copied, so later changes to it do not reach these
                // settings. The array length is taken from the caller and must cover indices 0 to
                // 9 used by the Age properties.
                _thinningDist = (double[])thinningDist.Clone();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ThinningDistributionSettings"/> class.
            /// </summary>
            /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (<see cref="StreamingContext"/>) for this serialization.</param>
            protected ThinningDistributionSettings(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    _thinningDist = (double[])info.GetValue("_thinningDist", typeof(double[]));
                }
            }
            #endregion

            #region Methods

            #region Implementation of ICloneable

            public ThinningDistributionSettings Clone()
            {
                // The constructor copies the array, so the clone never shares storage with this
                // instance.
                return new ThinningDistributionSettings(_thinningDist);
            }

            [Browsable(false)]
            public double[] ThinningDistribution
            {
                // A copy is returned, so callers cannot bypass the ordering rules of
                // setThinningDist by writing into the array.
                get { return (double[])_thinningDist.Clone(); }
            }

            [DisplayName("Relative age 0.1")]
            public double Age01
            {
                get { return _thinningDist[0]; }
                set { setThinningDist(0, value); }
            }

            [DisplayName("Relative age 0.2")]
            public double Age02
            {
                get { return _thinningDist[1]; }
                set { setThinningDist(1, value); }
            }

            [DisplayName("Relative age 0.3")]
            public double Age03
            {
                get { return _thinningDist[2]; }
                set { setThinningDist(2, value); }
            }

            [DisplayName("Relative age 0.4")]
            public double Age04
            {
                get { return _thinningDist[3]; }
                set { setThinningDist(3, value); }
            }

            [DisplayName("Relative age 0.5")]
            public double Age05
            {
                get { return _thinningDist[4]; }
                set { setThinningDist(4, value); }
            }

            [DisplayName("Relative age 0.6")]
            public double Age06
            {
                get { return _thinningDist[5]; }
                set { setThinningDist(5, value); }
            }

            [DisplayName("Relative age 0.7")]
            public double Age07
            {
                get { return _thinningDist[6]; }
                set { setThinningDist(6, value); }
            }

            [DisplayName("Relative age 0.8")]
            public double Age08
            {
                get { return _thinningDist[7]; }
                set { setThinningDist(7, value); }
            }

            [DisplayName("Relative age 0.9")]
            public double Age09
            {
                get { return _thinningDist[8]; }
                set { setThinningDist(8, value); }
            }

            [DisplayName("Relative age 1.0")]
            public double Age10
            {
                get { return _thinningDist[9]; }
                // This entry stands for relative age 1.0, the last element of the distribution.
                set { setThinningDist(9, 1); }
            }

            /// <summary>
            /// This keeps the distribution a non-decreasing series in [0,1], one entry per relative
            /// age step of 0.1, with index i standing for relative age (i+1)/10. The input is
            /// clamped to [0,1], raised to at least the previous entry, and every later entry is
            /// raised to at least the new value.
            /// </summary>
            private void setThinningDist(int index, double value)
            {
                value = Math.Max(0.0, Math.Min(value, 1.0)); // Cannot be outside [0,1]
                if (index > 0)
                {
                    // A value below its predecessor is lifted to the predecessor. With the
                    // defaults, setting Age05 to 0.1 stores 0.28, the value at index 3.
                    value = Math.Max(_thinningDist[index-1], value); // Not decreasing
                }
                _thinningDist[index] = value;
                // Later entries are raised, never lowered. With the defaults, setting Age05 (index
                // 4) to 0.6 gives index 5 the value 0.6 instead of 0.48, while indices 6 to 9
                // (0.68 to 1.0) stay unchanged.
                for (int i = index + 1; i < _thinningDist.Length; i++)
                {
                    _thinningDist[i] = Math.Max(_thinningDist[i], value); // For all x > y -> g(x) >= g(y)
                }
                NotifyPropertyChanged("setThinningDist");
            }

            object ICloneable.Clone()
            {
                return Clone();
            }
            #endregion

            #region Overrides of ISerializable

            /// <summary>
            /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/></PermissionSet>
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    info.AddValue("_thinningDist", _thinningDist, typeof(double[]));
                }
            }

            #endregion

            #region Overrides of base object
            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                return Properties.Resources.ControlTableNestedPropertyText_Expand_node_to_edit;
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                if (!(obj is ThinningDistributionSettings)) return false;
                if (this._thinningDist.Length != ((ThinningDistributionSettings) obj)._thinningDist.Length) return false;
                bool listIdentical = true;
                for (int i = 0; i < this._thinningDist.Length; i++)
                {
                    // A difference larger than double.Epsilon counts as unequal, so in practice
                    // only identical values compare equal.
                    if (Math.Abs(this._thinningDist[i] - ((ThinningDistributionSettings) obj)._thinningDist[i]) >
                        double.Epsilon)
                    {
                        listIdentical = false;
                        break;
                    }
                }
                return listIdentical;
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Defines parameters for thinning proportion.
        /// </summary>
        [Serializable]
        [TypeConverter(typeof (DefaultValueObjectConverter))]
        public class ThinningVolumeProportion : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            private double _alfa;
            private double _beta;
            private double _gamma;

            /// <summary>
            ///.ctor
            /// </summary>
            /// <param name="alfa"></param>
            /// <param name="beta"></param>
            /// <param name="gamma"></param>
            public ThinningVolumeProportion(double alfa, double beta, double gamma)
            {
                // The coefficients feed P(thinning) = alfa + beta * siteFertility^gamma. With the
                // defaults 0.3, 0.03 and 1, a site fertility of 8 gives 0.3 + 0.24 = 0.54.
                _alfa = alfa;
                _beta = beta;
                _gamma = gamma;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ThinningVolumeProportion"/> class.
            /// </summary>
            /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (<see cref="StreamingContext"/>) for this serialization.</param>
            protected ThinningVolumeProportion(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    _alfa = (double) info.GetValue("_alfa", typeof (double));
                    _beta = (double) info.GetValue("_beta", typeof (double));
                    _gamma = (double) info.GetValue("_gamma", typeof (double));
                }
            }

            #region Public properties

            /// <summary>
            /// Gets or sets the alfa.
            /// </summary>
            [Description("Coefficient alfa in thinning volume function P(thinning) =  alfa + beta*siteFertility^gamma"),
             DefaultValue(0.3)]
            public virtual double Alfa
            {
                get { return _alfa; }
                set { ChangeProperty(ref _alfa, value, "Alfa"); }
            }

            /// <summary>
            /// Gets or sets the beta.
            /// </summary>
            [Description("Coefficient beta in thinning volume function P(thinning) =  alfa + beta*siteFertility^gamma"),
             DefaultValue(0.03)]
            public virtual double Beta
            {
                get { return _beta; }
                set { ChangeProperty(ref _beta, value, "Beta"); }
            }

            /// <summary>
            /// Gets or sets the gamma.
            /// </summary>
            [
            Description("Coefficient gamma in thinning volume function P(thinning) =  alfa + beta*siteFertility^gamma"),
            DefaultValue(1)
            ]
            public virtual double Gamma
            {
                get { return _gamma; }
                set { ChangeProperty(ref _gamma, value, "Gamma"); }
            }
            #endregion

            #region base overrides

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                return String.Format("{0};{1};{2}", _alfa, _beta, _gamma);
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
            /// </summary>
            /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                if (!(obj is ThinningVolumeProportion)) return false;

                return _alfa.Equals(((ThinningVolumeProportion) obj).Alfa) &&
                       _beta.Equals(((ThinningVolumeProportion) obj).Beta) &&
                       _gamma.Equals(((ThinningVolumeProportion) obj).Gamma);
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <returns>
            /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
            /// </returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            #endregion

            #region ICloneable Members

            /// <summary>
            /// Makes a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public ThinningVolumeProportion Clone()
            {
                var newSettings = (ThinningVolumeProportion) MemberwiseClone();
                newSettings.ClearEventHandlers();
                return newSettings;
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            #endregion

            #region ISerializable Members

            /// <summary>
            /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/></PermissionSet>
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info != null)
                {
                    info.AddValue("_alfa", _alfa, typeof (double));
                    info.AddValue("_beta", _beta, typeof (double));
                    info.AddValue("_gamma", _gamma, typeof (double));
                }
            }
        #endregion
        }
        #endregion

        #region Eventhandlers
        /// <summary>
        /// Passing null is a no-op, so setters can swap handlers even when the previous value was
        /// never assigned.
        /// </summary>
        protected void AddEventHandlers(UndoablePropertyChangedBase expandableProperty)
        {
            if (expandableProperty != null)
            {
                expandableProperty.PropertyChanged += ExpandableProperty_PropertyChanged;
                expandableProperty.ExtendedPropertyChanged += ExpandableProperty_ExtendedPropertyChanged;
            }
        }

        protected void RemoveEventHandlers(UndoablePropertyChangedBase expandableProperty)
        {
            if (expandableProperty != null)
            {
                expandableProperty.PropertyChanged -= ExpandableProperty_PropertyChanged;
                expandableProperty.ExtendedPropertyChanged -= ExpandableProperty_ExtendedPropertyChanged;
            }
        }

        /// <summary>
        /// A nested object's change is re-raised with this table as the sender, which lets property
        /// grid listeners on the table see edits made inside expandable properties.
        /// </summary>
        protected void ExpandableProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(this, e);
        }

        protected void ExpandableProperty_ExtendedPropertyChanged(IUndoablePropertyChanged sender,
            ExtendedPropertyChangedEventArgs eventArgs)
        {
            NotifyExtendedPropertyChanged(sender, eventArgs);
        }
        #endregion

        #region ICloneable interface
        /// <summary>
        /// Makes a deep copy of this object.
        /// </summary>
        /// <returns></returns>
        public SimulationControlTable Clone()
        {
            // MemberwiseClone copies references to the nested settings, so each one is replaced by
            // its own clone below. Handlers are cleared first, so the notifications raised by
            // these setters do not reach subscribers of the original table.
            SimulationControlTable smSettings = (SimulationControlTable)MemberwiseClone();
            smSettings.ClearEventHandlers();
            // Assigning through the property setters, rather than the fields, also hooks the
            // forwarding handlers of nested objects to the clone instead of to the original.
            if (_cleaningArea != null) smSettings.CleaningArea = _cleaningArea.Clone();
            if (_cleaningPriority != null) smSettings.CleaningPriority = _cleaningPriority.Clone();
            if (_enforcedFinalFelling != null)
                smSettings.EnforcedFinalFellingShare = _enforcedFinalFelling.Clone();
            if (_enforcedThinning != null)
                smSettings.EnforcedThinningShare = _enforcedThinning.Clone();

            if (_enforcedThinningGrade != null)
                smSettings.EnforcedThinningGrade = (EnforcedThinningGradeSettings)_enforcedThinningGrade.Clone();

            if (_fertilizationArea != null)
                smSettings.FertilizationArea = _fertilizationArea.Clone();

            if (_fertilizationPriority != null)
                smSettings.FertilizationPriority = _fertilizationPriority.Clone();

            if (_finalFellingVolume != null) smSettings.FinalFellingVolume = _finalFellingVolume.Clone();
            if (_intensiveFertilizationArea != null)
                smSettings.IntensiveFertilizationArea = _intensiveFertilizationArea.Clone();

            if (_harvestLevelAutomatic != null)
                smSettings.HarvestLevelAutomatic = _harvestLevelAutomatic.Clone();
            if (_intensiveFertilizationSiteIndexSettings != null)
                smSettings.SiteIndexIntensiveFertilization = _intensiveFertilizationSiteIndexSettings.Clone();
            if (_meanHeightIntensiveFertilization != null)
                smSettings.MeanHeightIntensiveFertilization = _meanHeightIntensiveFertilization.Clone();
            if (_referenceProduction != null)
                smSettings.ReferenceProduction = _referenceProduction.Clone();
            if (_thinningPriority != null) smSettings.ThinningPriority = _thinningPriority.Clone();
            if (_thinningVolume != null) smSettings.ThinningVolume = _thinningVolume.Clone();
            if (_thinningDistribution != null)
                smSettings.ThinningDistribution = _thinningDistribution.Clone();
            if (_selectionFellingVolume != null)
                smSettings.SelectionFellingVolume = _selectionFellingVolume.Clone();

            if (_thinningGradeSettings != null)
                smSettings.ThinningGrade = (ThinningGradeSettings)_thinningGradeSettings.Clone();

            if (_treatmentPriority != null)
                smSettings.TreatmentPriority = _treatmentPriority.Clone();
            if (_thinningVolumeProportionFunction != null)
                smSettings.ThinningVolumeProportionFunction = _thinningVolumeProportionFunction.Clone();
            return smSettings;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion
    }
}
