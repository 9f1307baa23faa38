/*
 * Holds the settings that steer treatment program generation, exposed as editable properties
 * grouped into six numbered categories, and hands them to the surrounding control-table framework.
 * Most setters reject or clamp out-of-range input before storing through ChangeProperty, and the
 * two final felling delay bounds keep each other ordered. Choosing the unmanaged system also
 * reaches into the active project and sets the matching treatment model table's overstorey
 * strategy to Leave. GetPropertyNamesToHide decides which properties are shown from the current
 * management system, thinning count, proposal flag and fertilization policy. When older saved
 * tables are upgraded, ModifiedPropertyValue rescales or flags the final felling delay values, and
 * Validate returns the warnings it collected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Projects.ProjectValidation;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using H = Teldevex.Heureka.BaseLayer.Utilities.HelpPageAttribute;
using TU = Teldevex.Heureka.DomainLayer.Forest.UnitAttribute;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Implements ICloneable through Clone, IModifiedControlTable through ModifiedPropertyValue and
    /// IProjectItemValidatable through Validate, while ChangeProperty, IsDeserializing,
    /// GetPropertyNamesToHide and GetLatestVersion come from the ControlTable base it extends.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    [ControlTable(Category = ControlCategoryType.ControlCategory,
     ExcludeInRegwise = true)]
    [Description("Treatment Program Generator")]
    [H("ControlTable_Treatment_Program_Generator", HelpPageType.Help)]
    public class TpgControlTable : ControlTable, ICloneable, IModifiedControlTable, IProjectItemValidatable
    {
        /// <summary>
        /// Ett max all tid som skiljer två gallringars start (perioder)
        /// </summary>
        private int _thinningVariation;
        /// <summary>
        /// Ett max exklusivt tid som en avvikelse gällande thinningvariation kan sekundera för gallringar i generation 2 eller
        /// senare. Om null (ingen avvikelse önskas) används samma thinningVariation för alla generationer.
        /// </summary>
        private int? _thinningVariationGen2;
        /// <summary>
        /// Hur långt variationen av avverkningsavbrotten (perioder)
        /// </summary>
        private int _selectionVariation;
        /// <summary>
        /// Min tid mellan två tidpunkter för selektiv gallring, perioder
        /// </summary>
        private int _minIntervalSelections;
        /// <summary>
        /// Max antal gallringar i generationen
        /// </summary>
        private int _maxThinnings;
        /// <summary>
        /// Min tid mellan två gallringar (år)
        /// </summary>
        private int _minIntervalThinnings;
        /// <summary>
        /// Ev förskjutning av röjningen från optimal tid till den tidpunkt som passar gallringstiderna
        /// </summary>
        private int _cleaningVariation;
        /// <summary>
        /// initial spridning av ungskogens slutavverkningstid
        /// </summary>
        private int _ccDelayInitial;
        /// <summary>
        /// Minsta senareläggning av skogsföryngringen (år)
        /// </summary>
        private int _ccDelayMin;
        /// <summary>
        /// Maximal senareläggning av skogsföryngringen (år) relativt lägst tillåten ålder
        /// Kan ej överstiga 200 år.
        /// </summary>
        private int _ccDelayMax;
        /// <summary>
        /// Min tid mellan gallring och föryngringsavverkning, år
        /// </summary>
        private int _ccWait;
        /// <summary>
        /// Antal år som förädlingseffekten simuleras noggrant i nya generationer.
        /// </summary>
        private int _breedingImprovementHorizon;
        /// <summary>
        /// Backing field for RotationAgeAdjustFactor; its setter keeps it between 0.1 and 10
        /// inclusive.
        /// </summary>
        private double _rotationAgeAdjustFactor;
        /// <summary>
        /// Backing field for HighPriorityThinningCriteria; the setter stores any double without a
        /// range check.
        /// </summary>
        private double _highPriorityThinningCriteria;
        /// <summary>
        /// When this equals FP_NONE, GetPropertyNamesToHide also hides
        /// GenerateNoFertilizationProgram.
        /// </summary>
        private FertilizationPolicyType _fertilizationsPolicy;
        private bool _generateNoFertilizationProgram;
        private TreatmentPrioritySettings.TreatmentPriorityType _treatmentPriority;
        /// <summary>
        /// Backing field for ManagementSystem; the setter never stores Checkerboard here, because
        /// it maps that value to Unmanaged first.
        /// </summary>
        private TreatmentManagement _treatmentManagement;
        private bool _extractDuringForestFuelExtractionThinning;
        private bool _extractDuringForestFuelExtractionFinalFelling;
        private bool _extractDuringForestFuelExtractionSelectionFelling;
        private bool _alwaysCleaning;
        private bool _alwaysThinning;
        private bool _mustDoHighPrioThinningsTactical;
        /// <summary>
        /// Read by GetPropertyNamesToHide together with _maxThinnings to decide whether
        /// thinning-related settings are shown.
        /// </summary>
        private bool _includeThinning;
        private bool _includeFinalFelling;
        private bool _includeUnmanaged;
        /// <summary>
        /// Minimal no of years that must pass before harvest of recently fertilized plots
        /// </summary>
        private int _fertilizationInterval;
        /// <summary>
        /// Starts at 10, which matches the DefaultValue of IntensiveFertilizationInterval and lies
        /// above that setter's floor of 5.
        /// </summary>
        private int _intensiveFertilizationInterval = 10;
        private bool _trmtProposalOverridesMinFinalFellingAge;
        private bool _trmtProposalOverridesThinningCheck;
        /// <summary>
        /// When false, GetPropertyNamesToHide hides the missing-proposal handling and the minimum
        /// final felling age override.
        /// </summary>
        private bool _applyTrmtProposal;
        private bool _regenerateUnmanagedGenerations;
        private TreatmentProposalMissingValue _trmtProposalMissingValue;

        /// <summary>
        /// Shown to the user only while the management system is StrategicForesight.
        /// </summary>
        private bool _checkerboardKeepAsSeparate;

        /// <summary>
        /// The category captions carry a numeric prefix from 1 to 6 and are constants so they can
        /// be used as attribute arguments on the properties below.
        /// </summary>
        private const string _PROGRAMRESTRICTIONS = "1. Treatment Timing - General";
        private const string _PROGRAMRESTRICTIONS_STRATEGIC_TPG = "2. Treatment Timing - Strategic planning";
        private const string _PROGRAMRESTRICTIONS_TACTICAL_TPG = "3. Treatment Timing - Tactical planning";
        private const string _PROGRAMRESTRICTIONS_FERTILISATION = "4. Fertilization";
        private const string _PROGRAMRESTRICTIONS_FOREST_FUEL = "5. Biofuel Extraction";
        private const string _TREATMENTPROPOSALS = "6. Treatment Proposals";

        /// <summary>
        /// Warnings added by ModifiedPropertyValue during an upgrade and returned by Validate;
        /// nothing in this class removes entries.
        /// </summary>
        private List<ProjectItemValidationIssue> _validationIssues = new List<ProjectItemValidationIssue>();

        /// <summary>
        /// Sets only the treatment priority explicitly, and does so through the property so the
        /// change goes through ChangeProperty like any later edit.
        /// </summary>
        public TpgControlTable()
        {
            TreatmentPriority = TreatmentPrioritySettings.TreatmentPriorityType.None;
        }

        /// <summary>
        /// FilterEnumParams offers four choices in the editor; Checkerboard is not among them, and
        /// the setter turns it into Unmanaged if code assigns it anyway.
        /// </summary>
        [Description("Management System")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(TreatmentManagement.EvenAged)]
        [DisplayName("Management System")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(FilterEnumConverter<TreatmentManagement>))]
        [FilterEnumParams(TreatmentManagement.Unmanaged,
                          TreatmentManagement.Continuous,
                          TreatmentManagement.EvenAged,
                          TreatmentManagement.StrategicForesight)]
        public TreatmentManagement ManagementSystem
        {
            get
            {
                return _treatmentManagement;
            }
            set
            {
                // The mapping runs before the equality check, so assigning Checkerboard while
                // already Unmanaged returns early without any side effect.
                if (value == TreatmentManagement.Checkerboard)
                {
                    value = TreatmentManagement.Unmanaged;
                }

                // Returning early for an unchanged value skips both the overstorey side effect and
                // the change notification.
                if (value == _treatmentManagement)
                {
                    return;
                }

                // Switching to Unmanaged makes the treatment model table of the same control
                // category leave any existing overstorey in place; with no active project or no
                // matching category, only the management system value changes.
                if (value == TreatmentManagement.Unmanaged)
                {
                    // Fix problem where user tries to generate unmanaged treatment programs without removing bg removal of overstorey.
                    var p = Service<IProjectService>.Get().ActiveProject;
                    if (p != null)
                    {
                        // Finds the control category of ControlCategory type whose TpgControlTable
                        // is this exact instance, compared by reference; FirstOrDefault yields
                        // null when this table belongs to no category.
                        var cat = new ProjectItemLoader<ControlCategory>(p).GetItems()
                                                                 .Where(c => c.CategoryType == ControlCategoryType.ControlCategory)
                                                                 .Where(c => c.GetControlTable(GetType(), true) == this)
                                                                 .FirstOrDefault();
                        if (cat != null)
                        {
                            // When the lookup with false finds no table, the table returned with
                            // true is cloned and the clone is added to the category, so the
                            // overstorey change lands on the clone rather than on the table it was
                            // copied from.
                            var treatmentControlTable = (TreatmentModelControlTable)cat.GetControlTable(typeof(TreatmentModelControlTable), false);
                            if (treatmentControlTable == null)
                            {
                                treatmentControlTable = ((TreatmentModelControlTable)cat.GetControlTable(typeof(TreatmentModelControlTable), true)).Clone();
                                cat.AddControlTable(treatmentControlTable);
                            }

                            // The strategy is set every time the system switches to Unmanaged,
                            // even if the treatment table already had Leave.
                            treatmentControlTable.RemoveExistingOverstorey = RemoveExistingOverstoreyStrategy.Leave;
                        }
                    }
                }

                // The value is stored only after the treatment table has been adjusted, so a
                // failure in that lookup leaves the management system unchanged.
                ChangeProperty(ref _treatmentManagement, value, nameof(ManagementSystem));
            }
        }

        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(false)]
        [Description("Checkerboard stands will be simulated separate and results saved under new temporary treatment units labelled 'Black' and 'White'. Enabling this setting will improve simulation performance")]
        [DisplayName("Separate Checkerboard Results")]
        [PropertyOrder(11)]
        public bool CheckerboardKeepAsSeparate
        {
            get
            {
                return _checkerboardKeepAsSeparate;
            }
            set
            {
                ChangeProperty(ref _checkerboardKeepAsSeparate, value, nameof(CheckerboardKeepAsSeparate));
            }
        }

        [Description("Max delay of first thinning period compared to what is proposed by thinning guide, periods")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(2)]
        [DisplayName("Thinning Period Delay Max")]
        [PropertyOrder(15)]
        public int ThinningVariation
        {
            get
            {
                return _thinningVariation;
            }
            set
            {
                // Zero is allowed and negative values throw before anything is stored.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "Thinning delay must be >= 0");
                }

                ChangeProperty(ref _thinningVariation, value, nameof(ThinningVariation));
            }
        }

        [Description("Max delay of first thinning period in generation 2 and later. This is only applied if a value is set " +
                     "and this same control table was used in generation 1. Leave the cell emtpy (delete value) to ignore " +
                     "this parameter.")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(0)]
        [DisplayName("Thinning Period Delay Generation 2")]
        [PropertyOrder(16)]
        public int? ThinningVariationGeneration2
        {
            get
            {
                return _thinningVariationGen2;
            }
            set
            {
                // A null value skips the range check and is stored as it is; only a non-null
                // negative value throws.
                if (value != null)
                {
                    if (value < 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), "Thinning delay must be >= 0");
                    }
                }

                ChangeProperty(ref _thinningVariationGen2, value, nameof(ThinningVariationGeneration2));
            }
        }

        [Description("Thinning intensities larger than this (%) are considered high priority thinnings which are enforced. Overrules Thinning Period Delay Max, but not Max Number Of Thinnings.")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(0.42)]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [TU("%")]
        [DisplayName("High Priority Thinning Criteria")]
        [PropertyOrder(17)]
        public double HighPriorityThinningCriteria
        {
            get
            {
                return _highPriorityThinningCriteria;
            }
            set
            {
                // Any double is accepted, including values above one or below zero.
                ChangeProperty(ref _highPriorityThinningCriteria, value, nameof(HighPriorityThinningCriteria));
            }
        }

        [Description("Rotation age adjustment factor. Lowest final felling age is multiplied with this factor. For example, factor 1.1 means that the miniumm rotation age allowed is increased by 10%.")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(1d)]
        [DisplayName("Rotation Age Adjustment Factor")]
        [PropertyOrder(18)]
        public double RotationAgeAdjustFactor
        {
            get
            {
                return _rotationAgeAdjustFactor;
            }
            set
            {
                // Both bounds are inclusive: 0.1 and 10 are accepted, while 0.09 or 10.5 throw and
                // leave the old factor in place.
                if (value > 10 || value < 0.1)
                {
                    throw new ArgumentOutOfRangeException("value", "RotationAgeAdjustFactor must be between 0.1 and 10");
                }

                ChangeProperty(ref _rotationAgeAdjustFactor, value, nameof(RotationAgeAdjustFactor));
            }
        }

        [Description("Minimum delay of final felling from the starting point of the simulation (yrs)")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(0)]
        [TU("yrs")]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [DisplayName("Initial Final Felling Delay")]
        [PropertyOrder(19)]
        public int CcDelayInitial
        {
            get
            {
                return _ccDelayInitial;
            }
            set
            {
                // Zero is the smallest accepted delay; negative values throw before storing.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("'Initial Final Felling Delay' must be >= 0");
                }

                ChangeProperty(ref _ccDelayInitial, value, nameof(CcDelayInitial));
            }
        }

        [Description("Minimum delay of final felling after reaching lowest final felling age (yrs)")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(0)]
        [TU("yrs")]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [DisplayName("Final Felling Delay Min")]
        [PropertyOrder(20)]
        public int CcDelayMin
        {
            get
            {
                return _ccDelayMin;
            }
            set
            {
                // While the table is being deserialized, the sign and range checks are skipped so
                // stored values load as they were saved; the min/max coupling below still runs.
                if (!IsDeserializing())
                {
                    if (value < 0)
                    {
                        throw new ArgumentOutOfRangeException("'Final Felling Delay Min' must be >= 0");
                    }

                    // Checks the new minimum against the current maximum, so a span over 200 years
                    // throws before anything is stored.
                    checkCCDelayRange(value, _ccDelayMax);
                }

                ChangeProperty(ref _ccDelayMin, value, nameof(CcDelayMin));

                // Raising the minimum above the maximum pulls the maximum up with it, with its own
                // notification; for example min 40 with max 30 ends as min 40 and max 40. If
                // CcDelayMax is set afterwards, its own setter then governs both values.
                if (value > _ccDelayMax)
                {
                    ChangeProperty(ref _ccDelayMax, value, nameof(CcDelayMax));
                }
            }
        }

        [Description("Maximum delay of final felling after reaching lowest final felling age (yrs)")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(30)]
        [OldDefaultValue(6, 2)]
        [TU("yrs")]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [DisplayName("Final Felling Delay Max")]
        [PropertyOrder(30)]
        public int CcDelayMax
        {
            get
            {
                return _ccDelayMax;
            }
            set
            {
                // Same deserialization bypass as in CcDelayMin: checks apply only to edits made
                // outside loading.
                if (!IsDeserializing())
                {
                    if (value < 0)
                    {
                        throw new ArgumentOutOfRangeException("'Final Felling Delay Max' must be >= 0");
                    }

                    // Validates the span from the current minimum to the new maximum before
                    // storing.
                    checkCCDelayRange(_ccDelayMin, value);
                }

                ChangeProperty(ref _ccDelayMax, value, nameof(CcDelayMax));

                // Lowering the maximum below the minimum pulls the minimum down with it; for
                // example max 5 with min 10 ends as both 5.
                if (value < _ccDelayMin)
                {
                    ChangeProperty(ref _ccDelayMin, value, nameof(CcDelayMin));
                }
            }
        }

        /// <summary>
        /// Throws only when the maximum exceeds the minimum by more than 200, so min 10 with max
        /// 210 passes and max 211 throws; a negative difference, where min is above max, passes and
        /// is resolved by the callers' min/max coupling.
        /// </summary>
        private void checkCCDelayRange(int min, int max)
        {
            if (max - min > 200)
            {
                throw new ArgumentOutOfRangeException(String.Format("The range of final felling periods is too big. The difference between 'Final Felling Delay Min' and 'Final Felling Delay Max' " +
                                                      "can not be greater than {0} years", 200));
            }
        }

        [Description("Decides if unmanaged plots should be regenerated according to regeneration settings")]
        [Category(_PROGRAMRESTRICTIONS)]
        [DefaultValue(true)]
        [DisplayName("Regenerate Unmanaged Plots")]
        [PropertyOrder(40)]
        public bool RegenerateUnmanagedPlots
        {
            get
            {
                return _regenerateUnmanagedGenerations;
            }
            set
            {
                // The setter compares the value itself and calls ChangeProperty only on a real
                // change; GetPropertyNamesToHide shows this property only for the Unmanaged
                // system.
                if (value != _regenerateUnmanagedGenerations)
                {
                    ChangeProperty(ref _regenerateUnmanagedGenerations, value, nameof(RegenerateUnmanagedPlots));
                }
            }
        }

        [Description("Number of years to accurately simulate breeding in new generations. After the horizon is " +
                     "passed, the previous generation's specification is used. This can drastically improve " +
                     "simulation time.")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DefaultValue(100)]
        [DisplayName("Breeding Improvement Time Horizon")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [TU("yrs")]
        public int BreedingImprovementHorizon
        {
            get
            {
                return _breedingImprovementHorizon;
            }
            set
            {
                // No range check is applied; any integer, including zero or a negative value, is
                // stored.
                ChangeProperty(ref _breedingImprovementHorizon, value, nameof(BreedingImprovementHorizon));
            }
        }

        [Description("A value indicating if cleaning always should be included in treatment programs if possible " +
                     "according to recommended no of stems for cleaning.")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DisplayName("Always Cleaning")]
        [DefaultValue(true)]
        [PropertyOrder(20)]
        public bool AlwaysCleaning
        {
            get
            {
                return _alwaysCleaning;
            }
            set
            {
                ChangeProperty(ref _alwaysCleaning, value, nameof(AlwaysCleaning));
            }
        }

        [Description("Max cleaning period delay compared to when first allowed, periods")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DefaultValue(0)]
        [DisplayName("Cleaning Period Delay Max")]
        [PropertyOrder(21)]
        public int CleaningVariation
        {
            get
            {
                return _cleaningVariation;
            }
            set
            {
                // Zero means no cleaning delay is allowed; negative values throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "CleaningVar must be >= 0");
                }

                ChangeProperty(ref _cleaningVariation, value, nameof(CleaningVariation));
            }
        }

        [Description("Maximum no of thinnings in the same generation")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DefaultValue(3)]
        [DisplayName("Max Number of Thinnings")]
        [PropertyOrder(30)]
        public int MaxThinnings
        {
            get
            {
                return _maxThinnings;
            }
            set
            {
                // Zero is allowed, and with the EvenAged or StrategicForesight system it hides
                // AlwaysThinning, CcWait and MinIntervalThinnings from the editor.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "MaxThinnings must be >= 0");
                }

                ChangeProperty(ref _maxThinnings, value, nameof(MaxThinnings));
            }
        }

        [Description("A value indicating if thinning always should be included in treatment programs if possible " +
                     "according to thinning template.")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DisplayName("Always Thinning")]
        [DefaultValue(true)]
        [PropertyOrder(35)]
        public bool AlwaysThinning
        {
            get
            {
                return _alwaysThinning;
            }
            set
            {
                ChangeProperty(ref _alwaysThinning, value, nameof(AlwaysThinning));
            }
        }

        [Description("Minimum no. of years between any two thinnings")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DefaultValue(10)]
        [DisplayName("Min Years Between Two Thinnings")]
        [PropertyOrder(40)]
        [OldDefaultValue(2, 1, 5d)]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [TU("yrs")]
        public int MinIntervalThinnings
        {
            get
            {
                return _minIntervalThinnings;
            }
            set
            {
                if (value < 0)
                {
                    // Zero is accepted, unlike CcWait, which needs at least one year.
                    throw new ArgumentOutOfRangeException(nameof(value), "MinIntervalThinnings must be >= 0");
                }

                ChangeProperty(ref _minIntervalThinnings, value, nameof(MinIntervalThinnings));
            }
        }

        #region Skogsvårdsorganisationens schablon
        [Description("Max delay of first selection period compared to what is proposed by selection guide, periods")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DefaultValue(2)]
        [DisplayName("Selection Period Delay Max")]
        [PropertyOrder(50)]
        public int SelectionVariation
        {
            get
            {
                return _selectionVariation;
            }
            set
            {
                // Zero is accepted and negative values throw; the property is shown only for the
                // Continuous system.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "Selection delay must be >= 0");
                }

                ChangeProperty(ref _selectionVariation, value, nameof(SelectionVariation));
            }
        }

        [Description("Minimum no. of years between thinning and final felling")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DefaultValue(10)]
        [DisplayName("Min Years Between Thinning and Final Felling")]
        [PropertyOrder(60)]
        [OldDefaultValue(2, 1, 5d)]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [TU("yrs")]
        public int CcWait
        {
            get
            {
                return _ccWait;
            }
            set
            {
                // The lower bound is 1, so zero throws here even though the other interval
                // settings accept zero.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "CcWait must be > 0");
                }

                ChangeProperty(ref _ccWait, value, nameof(CcWait));
            }
        }

        [Description("Minimum no of periods between any two selections, periods")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DefaultValue(4)]
        [DisplayName("Min Time Between Two Selections")]
        [PropertyOrder(70)]
        public int MinIntervalSelections
        {
            get
            {
                return _minIntervalSelections;
            }
            set
            {
                // Zero is accepted; like SelectionVariation, this is shown only for the Continuous
                // system.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "MinIntervalSelections must be >= 0");
                }

                ChangeProperty(ref _minIntervalSelections, value, nameof(MinIntervalSelections));
            }
        }
        #endregion

        [Description("A value which indicates which treatment is considered the highest priority. The treatment programs " +
                     "generated will primarily try altering the period of the selected treatment type.")]
        [Category(_PROGRAMRESTRICTIONS_STRATEGIC_TPG)]
        [DefaultValue(TreatmentPrioritySettings.TreatmentPriorityType.None)]
        [DisplayName("Treatment Priority")]
        [PropertyOrder(80)]
        public TreatmentPrioritySettings.TreatmentPriorityType TreatmentPriority
        {
            get
            {
                return _treatmentPriority;
            }
            set
            {
                // No validation; any enum value, including one outside the named members, is
                // stored.
                ChangeProperty(ref _treatmentPriority, value, nameof(TreatmentPriority));
            }
        }

        [Description("If true, thinning is included if possible during the tactical planning horizon. If false, " +
                    "thinning is ignored as an option during the tactical horizon.")]
        [Category(_PROGRAMRESTRICTIONS_TACTICAL_TPG)]
        [DisplayName("Include Thinning")]
        [DefaultValue(true)]
        public bool IncludeThinning
        {
            get
            {
                return _includeThinning;
            }
            set
            {
                // When false with the EvenAged or StrategicForesight system, the high priority
                // thinning settings are hidden, and if MaxThinnings is also 0 the thinning fuel
                // and delay settings are hidden as well.
                ChangeProperty(ref _includeThinning, value, nameof(IncludeThinning));
            }
        }

        [Description("If true, final felling is included if possible during the tactical planning horizon. If false, " +
                     "final felling is ignored as an option during the tactical horizon.")]
        [Category(_PROGRAMRESTRICTIONS_TACTICAL_TPG)]
        [DisplayName("Include Final Felling")]
        [DefaultValue(true)]
        public bool IncludeFinalFelling
        {
            get
            {
                return _includeFinalFelling;
            }
            set
            {
                ChangeProperty(ref _includeFinalFelling, value, nameof(IncludeFinalFelling));
            }
        }

        /// <summary>
        /// Still read and written so that saved tables keep loading, but never shown, because
        /// Browsable is false.
        /// </summary>
        [Description("If true, a program without harvesting during the tactical horizon is included. " +
                     "If false, all programs generated must include a harvest treatment during " +
                     "the tactical planning horizon.")]
        [Category(_PROGRAMRESTRICTIONS_TACTICAL_TPG)]
        [DisplayName("Include Unmanaged")]
        [DefaultValue(true)]
        [Browsable(false)] // Hidden but still exists for backwards compatibility
        [Obsolete("Functionality moved to TPG option 'Generate empty program'")]
        public bool IncludeUnmanagedProgram
        {
            get
            {
                return _includeUnmanaged;
            }
            set
            {
                ChangeProperty(ref _includeUnmanaged, value, nameof(IncludeUnmanagedProgram));
            }
        }

        /// <summary>
        /// Control fertilization programs to be generated
        /// </summary>
        [Description("Perform fertilization in even aged programs, if site and stand restrictions are met.")]
        [Category(_PROGRAMRESTRICTIONS_FERTILISATION)]
        [DefaultValue(FertilizationPolicyType.FP_NONE)]
        [DisplayName("Fertilization Policy")]
        public FertilizationPolicyType FertilizationPolicy
        {
            get
            {
                return _fertilizationsPolicy;
            }
            set
            {
                // Choosing FP_NONE hides GenerateNoFertilizationProgram, and the Unmanaged system
                // hides this policy itself.
                ChangeProperty(ref _fertilizationsPolicy, value, nameof(FertilizationPolicy));
            }
        }

        /// <summary>
        /// Control fertilization programs to not be generated
        /// </summary>
        [Description("Generate additional programs where the selected fertilization policy is not applied")]
        [Category(_PROGRAMRESTRICTIONS_FERTILISATION)]
        [DefaultValue(false)]
        [DisplayName("Also Generate Programs Without Fertilization")]
        public bool GenerateNoFertilizationProgram
        {
            get
            {
                return _generateNoFertilizationProgram;
            }
            set
            {
                ChangeProperty(ref _generateNoFertilizationProgram, value, nameof(GenerateNoFertilizationProgram));
            }
        }

        [Description("Minimum number of years that must pass before harvesting a recently fertilized stand, " +
                     "i. e. a stand that has been fertilized according to inventory data some years before " +
                     "inventory year. Consider adjusting to a higher value if a stand must be eligible for " +
                     "harvest in the beginning of a period.")]
        [Category(_PROGRAMRESTRICTIONS_FERTILISATION)]
        [DefaultValue(10)]
        [DisplayName("Harvest Delay After Previous Fertilization")]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [TU("yrs")]
        public int FertilizationInterval
        {
            get
            {
                return _fertilizationInterval;
            }
            set
            {
                // Stored without a range check.
                ChangeProperty(ref _fertilizationInterval, value, nameof(FertilizationInterval));
            }
        }

        [Description("Min time between intensive fertilizations when in established phase (years)")]
        [DisplayName("Intensive Fertilization Interval")]
        [Category(_PROGRAMRESTRICTIONS_FERTILISATION)]
        [DefaultValue(10)]
        [TypeConverter(typeof(Forest.UnitTypeConverter))]
        [TU("yrs")]
        public int IntensiveFertilizationInterval
        {
            get
            {
                return _intensiveFertilizationInterval;
            }
            set
            {
                // Values below 5 are clamped instead of rejected, so assigning 3 stores 5 and
                // raises a change for 5.
                if (value < 5)
                {
                    value = 5;
                }

                ChangeProperty(ref _intensiveFertilizationInterval, value, nameof(IntensiveFertilizationInterval));
            }
        }

        /// <summary>Set true if biofuel should be extracted during thinning</summary>
        /// <unit><no unit></unit>
        [Description("Set true if biofuel should be extracted during thinning ")]
        [Category(_PROGRAMRESTRICTIONS_FOREST_FUEL)]
        [DefaultValue(false)]
        [DisplayName("Thinning")]
        public bool ForestFuelExtractionThinning
        {
            get
            {
                return _extractDuringForestFuelExtractionThinning;
            }
            set
            {
                // Shown only for the EvenAged and StrategicForesight systems, and hidden there as
                // well when MaxThinnings is 0 and IncludeThinning is false.
                ChangeProperty(ref _extractDuringForestFuelExtractionThinning, value, nameof(ForestFuelExtractionThinning));
            }
        }

        /// <summary>Set true if biofuel should be extracted during final felling</summary>
        /// <unit><no unit></unit>
        [Description("Set true if biofuel should be extracted during final felling ")]
        [Category(_PROGRAMRESTRICTIONS_FOREST_FUEL)]
        [DefaultValue(false)]
        [DisplayName("Final Felling")]
        public bool ForestFuelExtractionFinalFelling
        {
            get
            {
                return _extractDuringForestFuelExtractionFinalFelling;
            }
            set
            {
                // Shown only for the EvenAged and StrategicForesight systems.
                ChangeProperty(ref _extractDuringForestFuelExtractionFinalFelling, value, nameof(ForestFuelExtractionFinalFelling));
            }
        }

        /// <summary>Set true if biofuel should be extracted during selection felling</summary>
        /// <unit><no unit></unit>
        [Description("Set true if biofuel should be extracted during selection felling ")]
        [Category(_PROGRAMRESTRICTIONS_FOREST_FUEL)]
        [DefaultValue(false)]
        [DisplayName("Selection Felling")]
        public bool ForestFuelExtractionSelectionFelling
        {
            get
            {
                return _extractDuringForestFuelExtractionSelectionFelling;
            }
            set
            {
                // Shown only for the Continuous system.
                ChangeProperty(ref _extractDuringForestFuelExtractionSelectionFelling, value, nameof(ForestFuelExtractionSelectionFelling));
            }
        }

        [Description("True: Treatment proposals should be applied, if available. False: Ignore treatment proposals.")]
        [Category(_TREATMENTPROPOSALS)]
        [DefaultValue(true)]
        [DisplayName("Apply Proposals")]
        [Browsable(true)]
        public bool ApplyTreatmentProposals
        {
            get
            {
                return _applyTrmtProposal;
            }
            set
            {
                // Setting this to false hides TrmtProposalMissingValue and
                // TrmtProposalOverridesMinFinalFellingAge from the editor.
                ChangeProperty(ref _applyTrmtProposal, value, nameof(ApplyTreatmentProposals));
            }
        }

        [Description("True: Final felling proposals are always applied. False: If mean age calculated " +
                     "by Heureka is less than minimum final age then the final felling proposal is not applied.")]
        [Category(_TREATMENTPROPOSALS)]
        [DefaultValue(true)]
        [DisplayName("Override Min Final Felling Age")]
        [Browsable(true)]
        public bool TrmtProposalOverridesMinFinalFellingAge
        {
            get
            {
                return _trmtProposalOverridesMinFinalFellingAge;
            }
            set
            {
                ChangeProperty(ref _trmtProposalOverridesMinFinalFellingAge, value, nameof(TrmtProposalOverridesMinFinalFellingAge));
            }
        }

        [Description("True: Thinning proposals are always applied. False: If thinning is not applicable in the given period according " +
                     "to the condition used by Heureka then the thinning proposal is not applied.")]
        [Category(_TREATMENTPROPOSALS)]
        [DefaultValue(true)]
        [DisplayName("Override Thinning Check")]
        [Browsable(true)]
        public bool TrmtProposalOverridesThinningCheck
        {
            get
            {
                return _trmtProposalOverridesThinningCheck;
            }
            set
            {
                ChangeProperty(ref _trmtProposalOverridesThinningCheck, value, nameof(TrmtProposalOverridesThinningCheck));
            }
        }

        [Description("Handling of stands that have no treatment proposals: " +
                     "\r\n" +
                     "NoActivity: Do not apply any treatments during first 10 years to stands that have no proposals. " +
                     "\r\n" +
                     "LetTpgDecide: Generate treatment programs according to control category settings.\r\n")]
        [Category(_TREATMENTPROPOSALS)]
        [DefaultValue(TreatmentProposalMissingValue.LetTpgDecide)]
        [DisplayName("Treatment Proposals Missing")]
        [Browsable(true)]
        public TreatmentProposalMissingValue TrmtProposalMissingValue
        {
            get
            {
                return _trmtProposalMissingValue;
            }
            set
            {
                // Hidden whenever ApplyTreatmentProposals is false.
                ChangeProperty(ref _trmtProposalMissingValue, value, nameof(TrmtProposalMissingValue));
            }
        }

        /// <summary>
        /// Starts from the base list and adds names according to the current field values, so the
        /// result changes as soon as the management system, MaxThinnings, IncludeThinning,
        /// ApplyTreatmentProposals or the fertilization policy change. For example, EvenAged with
        /// MaxThinnings 0 and IncludeThinning true hides MaxAlternatives, RegenerateUnmanagedPlots,
        /// the three selection settings, AlwaysThinning, CcWait, MinIntervalThinnings and
        /// CheckerboardKeepAsSeparate, plus any proposal or fertilization entries.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            var list = new List<string>(base.GetPropertyNamesToHide());

            // Names not declared in this class are given as string literals, so renaming those
            // properties elsewhere does not update this list.
            list.Add("MaxAlternatives");

            // Unmanaged hides MaxAlternativesToSave, the cleaning settings and the fertilization
            // policy; every other system hides RegenerateUnmanagedPlots instead.
            if (_treatmentManagement == TreatmentManagement.Unmanaged)
            {
                list.Add("MaxAlternativesToSave");
                list.Add(nameof(AlwaysCleaning));
                list.Add(nameof(CleaningVariation));
                list.Add(nameof(FertilizationPolicy)); // Hides the fertilization policy from the control category in GUI for unmanaged treatment programs
            }
            else
            {
                list.Add(nameof(RegenerateUnmanagedPlots));
            }

            // The selection felling settings belong only to the Continuous system and are hidden
            // for all others.
            if (_treatmentManagement != TreatmentManagement.Continuous)
            {
                list.Add(nameof(ForestFuelExtractionSelectionFelling));
                list.Add(nameof(SelectionVariation));
                list.Add(nameof(MinIntervalSelections));
            }

            // Every system other than EvenAged and StrategicForesight hides the whole thinning and
            // final felling block, including the obsolete IncludeUnmanagedProgram.
            if ((_treatmentManagement != TreatmentManagement.EvenAged) && (_treatmentManagement != TreatmentManagement.StrategicForesight))
            {
                list.Add(nameof(ForestFuelExtractionFinalFelling));
                list.Add(nameof(ForestFuelExtractionThinning));
                list.Add(nameof(ThinningVariation));
                list.Add(nameof(CcDelayInitial));
                list.Add(nameof(CcDelayMax));
                list.Add(nameof(CcDelayMin));
                list.Add(nameof(CcWait));
                list.Add("MinFinalFellingAgeContorta");
                list.Add("MinFinalFellingAgeDeciduous");
                list.Add(nameof(MinIntervalThinnings));
                list.Add(nameof(AlwaysThinning));
                list.Add(nameof(TreatmentPriority));
                list.Add(nameof(MaxThinnings));
                list.Add(nameof(RotationAgeAdjustFactor));
                list.Add("MustDoHighPrioThinningsTactical");
                list.Add(nameof(HighPriorityThinningCriteria));
                list.Add(nameof(IncludeThinning));
                list.Add(nameof(IncludeFinalFelling));
                list.Add(nameof(IncludeUnmanagedProgram));
            }
            else
            {
                // With no thinnings allowed, the settings that only shape thinnings are hidden.
                if (_maxThinnings == 0)
                {
                    list.Add(nameof(AlwaysThinning));
                    list.Add(nameof(CcWait));
                    list.Add(nameof(MinIntervalThinnings));
                }

                if (!_includeThinning)
                {
                    list.Add("MustDoHighPrioThinningsTactical");
                    list.Add(nameof(HighPriorityThinningCriteria));
                }

                // ThinningVariation and thinning fuel extraction stay visible as long as either
                // thinning path, generations or tactical horizon, can still produce a thinning.
                if (!_includeThinning && _maxThinnings == 0)
                {
                    list.Add(nameof(ForestFuelExtractionThinning));
                    list.Add(nameof(ThinningVariation));
                }
            }

            // The checkerboard split is offered only with StrategicForesight.
            if (_treatmentManagement != TreatmentManagement.StrategicForesight)
            {
                list.Add(nameof(CheckerboardKeepAsSeparate));
            }

            if (!_applyTrmtProposal)
            {
                list.Add(nameof(TrmtProposalMissingValue));
                list.Add(nameof(TrmtProposalOverridesMinFinalFellingAge));
            }

            if (_fertilizationsPolicy == FertilizationPolicyType.FP_NONE)
            {
                list.Add(nameof(GenerateNoFertilizationProgram));
            }

            return list;
        }

        /// <summary>
        /// ModifiedPropertyValue treats saved versions below 3, and versions 3 and 4, differently;
        /// both are older than the value returned here.
        /// </summary>
        public override int GetLatestVersion()
        {
            const int version = 5;

            return version;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the copy shares the original's
        /// _validationIssues list, and warnings later added through either object appear in both.
        /// ClearEventHandlers runs on the copy only.
        /// </summary>
        public TpgControlTable Clone()
        {
            var cat = (TpgControlTable)MemberwiseClone();
            cat.ClearEventHandlers();
            return cat;
        }

        /// <summary>
        /// The explicit interface version returns the same typed clone, boxed as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Handles one saved property at a time during an upgrade and returns true only when it has
        /// written the converted value itself; warnings are collected along the way for Validate.
        /// </summary>
        public bool ModifiedPropertyValue(string oldPropName, object oldValue, int oldVersion)
        {
            // Reads the DefaultValueAttribute of the named property by reflection and compares it
            // with oldValue through Equals; a missing property or attribute gives false, so such a
            // value is treated as non-default.
            bool IsValueDefault()
            {
                return GetType().GetProperty(oldPropName)?.GetCustomAttribute<DefaultValueAttribute>()?.Value.Equals(oldValue) == true;
            }

            if (oldPropName == nameof(CcDelayInitial) ||
                oldPropName == nameof(CcDelayMax) ||
                oldPropName == nameof(CcDelayMin))
            {
                // For saved versions 3 and 4, a final felling delay whose saved value differs from
                // the current default produces a warning and returns false, so the value itself is
                // handled elsewhere.
                if (oldVersion == 3 || oldVersion == 4)
                {
                    // Notify if the value is no longer the default value because of the fix
                    // which caused old outdated control tables with wrong values for the new properites
                    // to be updated.
                    if (!IsValueDefault())
                    {
                        // The message is filled with the internal property name, while the last
                        // argument passes the display name, which is null when the property or its
                        // DisplayNameAttribute is missing.
                        _validationIssues.Add(new ProjectItemValidationIssue(
                            String.Format(Properties.Resources.ControlTable_ValidationWarning_PossibleErrorAtUpdate, oldPropName),
                            ProjectItemValidationSeverity.Warning, ProjectItemValidationCode.CT1001,
                            GetType().GetProperty(oldPropName)?.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName));
                    }
                }
            }

            if (oldPropName == nameof(CcDelayInitial) ||
                oldPropName == nameof(CcDelayMax) ||
                oldPropName == nameof(CcDelayMin))
            {
                // For versions below 3, the saved number is multiplied by 5: a saved 6 becomes 30,
                // which matches the DefaultValue of CcDelayMax. The value is written through the
                // public setter, so its range checks and the min/max coupling apply here too.
                if (oldVersion < 3)
                {
                    // Convert.ToInt32 accepts any convertible boxed number and throws on values
                    // that cannot be converted.
                    var value = Convert.ToInt32(oldValue) * 5;
                    var propInfo = GetType().GetProperty(oldPropName);
                    if (propInfo != null && propInfo.CanWrite)
                    {
                        propInfo.SetValue(this, value);
                        return true;
                    }
                }
            }

            // Reached for all other properties, for versions 3 and later, and when the property
            // has no writable setter.
            return false;
        }

        /// <summary>
        /// Returns the list object itself rather than a copy, so later upgrade warnings also show
        /// up in results obtained earlier.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<ProjectItemValidationIssue> Validate()
        {
            return _validationIssues;
        }
    }
}
