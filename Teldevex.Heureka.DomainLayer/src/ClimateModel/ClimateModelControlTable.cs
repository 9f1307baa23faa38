/*
 * Holds the climate settings for growth calculations as a table edited in a property grid: five
 * on/off switches, four per-species parameter collections and the chosen climate scenario.
 * Assigning a scenario resolves it against the climate service's current database. If that
 * database is not reachable yet, the requested scenario is kept as pending until
 * ResolvePendingScenario retries the lookup, or until ForceClimateScenario accepts it as it is.
 * While ApplyClimateResponse is false, every category after the first is hidden from the grid.
 * Clone gives each copy its own species collections, so edits in one table never change another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    [TypeConverter(typeof(PropertySorter))]
    [ControlTable(Category = ControlCategoryType.ControlCategory)]
    [Description("Climate Model")]
    [HelpPage("ControlTable_Climate_Model")]
    public class ClimateModelControlTable : ControlTable, ICloneable
    {
        #region Fields
        private bool _applyClimateResponse;
        private bool _applyAgeAdjustment;
        private bool _adjustSiteIndex;
        private bool _adjustVegIndex;
        private bool _includeCO2Response;

        private SpeciesCollection _sla;
        private SpeciesCollection _c0;
        private SpeciesCollection _vixMin;
        private SpeciesCollection _vixMax;
        private ClimateScenario _climateScenario;

        /// <summary>
        /// Holds the scenario requested through the setter that could not be matched in the climate
        /// database, so ResolvePendingScenario can retry the lookup later; null when nothing is
        /// waiting.
        /// </summary>
        private ClimateScenario _pendingScenario;

        /// <summary>
        /// The numeric prefixes make the grid's alphabetical category sort show the groups in this
        /// order; GetCategoryNamesToHide refers to the last four through these same constants.
        /// </summary>
        private const string _MODEL_CATEGORY = "1. Climate Model";
        private const string _ADJUSTMENT_CATEGORY = "2. Adjustments";
        private const string _BIOMASSRESPONSE_CATEGORY = "3. Biomass Response";
        private const string _RESPONSEMODIFIER_CATEGORY = "4. Response Modifier";
        private const string _SCENARIO = "5. Climate Scenario";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new <see cref="ClimateModelControlTable"/>.
        /// </summary>
        public ClimateModelControlTable()
        {
            // The starting values match the ObjectDefaultValues and Species attributes on the
            // matching properties (Pine 4.5 and Spruce 3 for SLA, and so on), so a new table
            // already holds its defaults.
            _sla = new SpeciesCollection();
            _sla[SpeciesGroupCode.Pine] = 4.5;
            _sla[SpeciesGroupCode.Spruce] = 3;
            StartListeningForChangeEvents(_sla);

            _c0 = new SpeciesCollection();
            _c0[SpeciesGroupCode.Pine] = 0.2;
            _c0[SpeciesGroupCode.Spruce] = 0.1;
            StartListeningForChangeEvents(_c0);

            _vixMin = new SpeciesCollection();
            // Unlike the other collections, the minimum vegetation index gets -3 for every species
            // key, not only Pine and Spruce, which matches the single-value ObjectDefaultValues on
            // VIXmin.
            foreach (SpeciesGroupCode code in SpeciesCollection.Keys)
            {
                _vixMin[code] = -3;
            }
            StartListeningForChangeEvents(_vixMin);

            _vixMax = new SpeciesCollection();
            _vixMax[SpeciesGroupCode.Pine] = 1.0;
            _vixMax[SpeciesGroupCode.Spruce] = 4.0;
            StartListeningForChangeEvents(_vixMax);

            _climateScenario = null;
        }


        #endregion

        #region Properties

        [DefaultValue(false), Category(_MODEL_CATEGORY)]
        [Description("True if climate effect should be included in growth calculations")]
        [DisplayName("Apply Climate Response")]
        public bool ApplyClimateResponse
        {
            get { return _applyClimateResponse; }
            set
            {
                // This flag also decides which categories GetCategoryNamesToHide leaves visible.
                ChangeProperty(ref _applyClimateResponse, value, nameof(ApplyClimateResponse));
            }
        }

        [Browsable(false)]
        [DefaultValue(true)]
        [Category(_ADJUSTMENT_CATEGORY)]
        [Description("True if volume should be adjusted, false if biomass should be adjusted")]
        [DisplayName("Adjust Volume")]
        [PropertyOrder(10)]
        public bool AdjustVolume
        {
            get { return true; }
            set
            {
                ChangeProperty(ref _adjustVolume, value, nameof(AdjustVolume));
            }
        }
        private bool _adjustVolume = true;

        [DefaultValue(true)]
        [Category(_ADJUSTMENT_CATEGORY)]
        [Description("True if age adjustment should be applied")]
        [DisplayName("Apply Age Adjustment")]
        [PropertyOrder(20)]
        public bool ApplyAgeAdjustment
        {
            get { return _applyAgeAdjustment; }
            set
            {
                ChangeProperty(ref _applyAgeAdjustment, value, nameof(ApplyAgeAdjustment));
            }
        }

        [DefaultValue(true)]
        [Category(_ADJUSTMENT_CATEGORY)]
        [Description("True if site index should be adjusted")]
        [DisplayName("Adjust Site Index")]
        [PropertyOrder(30)]
        public bool AdjustSiteIndex
        {
            get { return _adjustSiteIndex; }
            set
            {
                ChangeProperty(ref _adjustSiteIndex, value, nameof(AdjustSiteIndex));
            }
        }

        [DefaultValue(true)]
        [Category(_ADJUSTMENT_CATEGORY)]
        [Description("True if vegetation index should be adjusted")]
        [DisplayName("Adjust Vegetation Index")]
        [PropertyOrder(40)]
        public bool AdjustVegIndex
        {
            get { return _adjustVegIndex; }
            set
            {
                ChangeProperty(ref _adjustVegIndex, value, nameof(AdjustVegIndex));
            }
        }

        [DefaultValue(true)]
        [Category(_ADJUSTMENT_CATEGORY)]
        [Description("True if CO2 response should be included")]
        [DisplayName("Include C02 Response")]
        [PropertyOrder(42)]
        public bool IncludeCO2Response
        {
            get { return _includeCO2Response; }
            set
            {
                ChangeProperty(ref _includeCO2Response, value, nameof(IncludeCO2Response));
            }
        }

        [Description("Projected area of leaves / dry matter of leaves")]
        [DisplayName("SLA")]
        [PropertyOrder(50)]
        [Category(_BIOMASSRESPONSE_CATEGORY)]
        [ObjectDefaultValues(typeof(SpeciesCollection), new SpeciesGroupCode[] { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce }, new double[] { 4.5, 3 })]
        [Species(SpeciesGroupCode.Pine, 4.5, true, false)]
        [Species(SpeciesGroupCode.Spruce, 3, true, false)]
        [Editor(typeof(NonVisibleUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(UnitTypeConverter))]
        [Unit("m2/ton")]
        public SpeciesCollection SLA
        {
            get { return _sla; }
            set
            {
                ChangeProperty(ref _sla, value, nameof(SLA));
            }
        }

        [Description("Intercept")]
        [DisplayName("Intercept")]
        [Category(_RESPONSEMODIFIER_CATEGORY)]
        [ObjectDefaultValues(typeof(SpeciesCollection), new SpeciesGroupCode[] { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce }, new double[] { 0.2, 0.1 })]
        [Species(SpeciesGroupCode.Pine, 0.2, true, false)]
        [Species(SpeciesGroupCode.Spruce, 0.1, true, false)]
        [Editor(typeof(NonVisibleUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SpeciesCollection C0
        {
            get { return _c0; }
            set
            {
                ChangeProperty(ref _c0, value, nameof(C0));
            }
        }

        [Description("Minimum vegetation index")]
        [DisplayName("Min Vegation Index")]
        [PropertyOrder(60)]
        [Category(_RESPONSEMODIFIER_CATEGORY)]
        [Species(SpeciesGroupCode.Pine, -3, true, false)]
        [Species(SpeciesGroupCode.Spruce, -3, true, false)]
        [ObjectDefaultValues(typeof(SpeciesCollection), -3.0)]
        [Editor(typeof(NonVisibleUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SpeciesCollection VIXmin
        {
            get { return _vixMin; }
            set
            {
                ChangeProperty(ref _vixMin, value, nameof(VIXmin));
            }
        }

        [Description("Maximum vegetation index")]
        [DisplayName("Max Vegetation Index")]
        [PropertyOrder(70)]
        [Category(_RESPONSEMODIFIER_CATEGORY)]
        [ObjectDefaultValues(typeof(SpeciesCollection), new SpeciesGroupCode[] { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce }, new double[] { 1.0, 4.0 })]
        [Species(SpeciesGroupCode.Pine, 1.0, true, false)]
        [Species(SpeciesGroupCode.Spruce, 4.0, true, false)]
        [Editor(typeof(NonVisibleUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public SpeciesCollection VIXmax
        {
            get { return _vixMax; }
            set
            {
                ChangeProperty(ref _vixMax, value, nameof(VIXmax));
            }
        }

        [Description("Climate scenario to use")]
        [Category(_SCENARIO)]
        [DisplayName("Climate Scenario")]
        [PropertyOrder(80)]
        [DefaultValue(null)]
        [TypeConverter(typeof(ClimateScenarioConverter))]
        public ClimateScenario ClimateScenario
        {
            get { return _climateScenario; }
            set
            {
                // The old value is captured first so that the single notification at the end
                // reports the change from the previous scenario, whichever branch was taken.
                ClimateScenario oldValue = _climateScenario;
                try
                {
                    // The incoming object is not stored directly: it is swapped for the instance
                    // the climate service lists with the same description and version. GetScenario
                    // returns null when there is no service or database, which leaves
                    // _climateScenario null.
                    _climateScenario = value == null
                        ? null
                        : ClimateScenario.GetScenario(value.Description, value.Version);
                    // Example: a project loaded before the forest database is connected assigns
                    // scenario "A" version 2; GetScenario returns null, so the table holds null
                    // and remembers "A" v2 as pending.
                    if (value != null && _climateScenario == null)
                    {
                        _pendingScenario = value;
                    }
                    else
                    {
                        _pendingScenario = null;
                    }
                }
                catch (Exception)
                {
                    // If the lookup throws, the unresolved object becomes the current scenario and
                    // is also kept as pending, so a later resolve can replace it.
                    _climateScenario = value;
                    _pendingScenario = value;
                }
                // Runs for every unresolved outcome, including a null assignment, where it clears
                // any earlier pending scenario so that a deliberate reset is not undone by
                // ResolvePendingScenario.
                if (_climateScenario == null)
                {
                    _pendingScenario = value;
                }
                NotifyPropertyChanged(oldValue, _climateScenario, nameof(ClimateScenario));
            }
        }

        /// <summary>
        /// Call after database connections are established to resolve any pending scenario
        /// references from deserialized projects. If the scenario still doesn't exist after
        /// refresh, it was removed externally and we clear the reference.
        /// </summary>
        public void ResolvePendingScenario()
        {
            if (_pendingScenario != null)
            {
                // The pending field is cleared before reassigning so the setter can decide afresh:
                // it records the scenario as pending again only if the lookup still finds no
                // match.
                ClimateScenario pending = _pendingScenario;
                _pendingScenario = null;
                ClimateScenario = pending;
            }
        }

        /// <summary>
        /// Called when the scenario database is confirmed unavailable at load time.
        /// Assigns the scenario without pending tracking, allowing it to be used
        /// even though it doesn't exist in the current database.
        /// </summary>
        public void ForceClimateScenario(ClimateScenario scenario)
        {
            // Sets the fields directly, skipping both the database lookup and the change
            // notification that the setter raises.
            _climateScenario = scenario;
            _pendingScenario = null;
        }
        #endregion


        #region Inherited methods
        protected override IList<string> GetCategoryNamesToHide()
        {
            // While the climate response is off, every category except the model category is
            // hidden, so the grid shows only the Apply Climate Response switch.
            if (_applyClimateResponse)
            {
                return base.GetCategoryNamesToHide();
            }
            return new string[] { _ADJUSTMENT_CATEGORY, _BIOMASSRESPONSE_CATEGORY, _RESPONSEMODIFIER_CATEGORY, _SCENARIO };
        }

        #endregion

        #region Clone & copy
        /// <summary>
        /// Does not clone event handlers
        /// </summary>
        public ClimateModelControlTable Clone()
        {
            // MemberwiseClone copies references, so without the following steps both tables would
            // share the same species collections and scenario object.
            ClimateModelControlTable control = (ClimateModelControlTable)MemberwiseClone();
            control.ClearEventHandlers();
            // The collections are replaced through the property setters only after the handlers
            // are cleared, so the copy's change notifications never reach listeners of the
            // original.
            control.SLA = _sla.Clone();
            control.C0 = _c0.Clone();
            control.VIXmin = _vixMin.Clone();
            control.VIXmax = _vixMax.Clone();
            if (_climateScenario != null)
            {
                // Going through the setter re-resolves the copy against the climate service; if
                // the database is not reachable, the copy ends up with no current scenario and
                // holds the cloned one as pending.
                control.ClimateScenario = _climateScenario.Clone();
            }

            return control;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        public override int GetLatestVersion()
        {
            return 1;
        }
    }
}
