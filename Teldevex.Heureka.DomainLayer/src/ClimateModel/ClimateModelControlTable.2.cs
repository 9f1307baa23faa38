/*
 * Holds the climate model settings that are edited in a property grid: on/off flags, per-species
 * parameter collections, and the climate scenario to use. Categories, display order and the
 * per-species default values come from attributes. Setting ClimateScenario looks the scenario up
 * again by description and version. A scenario that cannot be found is kept aside as pending until
 * ResolvePendingScenario tries again. When the climate response flag is off, every category except
 * the model category is hidden. Clone gives a copy with its own species collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ClimateModel.DB;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    /// <summary>
    /// A set of control properties related to the climate model.
    /// </summary>
    [TypeConverter(typeof(PropertySorter)), ControlTable(Category =
    ControlCategoryType.ModelParameters), System.ComponentModel.Description("Climate Model"),
    HelpPageAttribute( "ControlTable_Climate_Model", HelpPageType.wiki )]
    public class ClimateModelControlTable : ControlTable, ICloneable
    {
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
        private ClimateScenario _pendingScenario; // used when file link "breaks"
                                                 // so that database link is not broken also
        private const string _MODEL_CATEGORY = "1. Climate Model";
        private const string _ADJUSTMENT_CATEGORY = "2. Adjustments";
        private const string _BIOMASSRESPONSE_CATEGORY = "3. Biomass Response";
        private const string _RESPONSEMODIFIER_CATEGORY = "4. Response Modifier";
        private const string _SCENARIO = "5. Climate Scenario";
        private bool _adjustVolume = true;

        /// <summary>
        /// The defaults set here match the Species and ObjectDefaultValues attributes on the
        /// matching properties, so a change to one must be made to the other as well.
        /// </summary>
        public ClimateModelControlTable()
        {
            _sla = new SpeciesCollection();
            _sla[SpeciesGroupCode.Pine] = 4.5;
            _sla[SpeciesGroupCode.Spruce] = 3.0;
            // Listening starts only after the defaults are filled in, so filling them raises no
            // change events.
            StartListeningForChangeEvents(_sla);
            _c0 = new SpeciesCollection();
            _c0[SpeciesGroupCode.Pine] = 0.2;
            _c0[SpeciesGroupCode.Spruce] = 0.1;
            StartListeningForChangeEvents(_c0);
            _vixMin = new SpeciesCollection();
            // VIXmin gets -3.0 for every species key, while the other three collections are set
            // only for Pine and Spruce.
            foreach (SpeciesGroupCode s in SpeciesCollection.Keys)
                _vixMin[s] = -3.0;
            StartListeningForChangeEvents(_vixMin);
            _vixMax = new SpeciesCollection();
            _vixMax[SpeciesGroupCode.Pine] = 1.0;
            _vixMax[SpeciesGroupCode.Spruce] = 4.0;
            StartListeningForChangeEvents(_vixMax);
            _climateScenario = null;
        }

        [Category( _MODEL_CATEGORY ), DefaultValue( false ),
                System.ComponentModel.Description( "True if climate effect should be included in growth calculations" ),
                DisplayName("Apply Climate Response")]
        public bool ApplyClimateResponse
        {
            get{ return _applyClimateResponse; }
            set
            {
                // Besides storing the flag, this value decides what GetCategoryNamesToHide
                // returns, so turning it off hides the adjustment, response and scenario groups.
                ChangeProperty(ref _applyClimateResponse, value,
                                   "ApplyClimateResponse");
            }
        }

        [Category(_ADJUSTMENT_CATEGORY), DefaultValue(true),
                System.ComponentModel.Description("True if volume should be adjusted, false if biomass should be adjusted"),
                DisplayName("Adjust Volume"), PropertyOrder(10), Browsable(false)]
        public bool AdjustVolume
        {
            get
            {
                return true;
            }
            set
            {
                ChangeProperty(ref _adjustVolume, value, "AdjustVolume");
            }
        }

        [Category(_ADJUSTMENT_CATEGORY), DefaultValue(true),
                System.ComponentModel.Description("True if age adjustment should be applied"),
                DisplayName( "Apply Age Adjustment" ), PropertyOrder(20)]
        public bool ApplyAgeAdjustment
        {
            get
            {
                return _applyAgeAdjustment;
            }
            set
            {
                ChangeProperty(ref _applyAgeAdjustment,
                                   value, "ApplyAgeAdjustment");
            }
        }

        [Category(_ADJUSTMENT_CATEGORY), DefaultValue(true),
                System.ComponentModel.Description("True if site index should be adjusted"),
                DisplayName("Adjust Site Index"), PropertyOrder(30)]
        public bool AdjustSiteIndex
        {
            get
            {
                return _adjustSiteIndex;
            }
            set
            {
                ChangeProperty(ref _adjustSiteIndex, value, "AdjustSiteIndex");
            }
        }

        [Category(_ADJUSTMENT_CATEGORY), DefaultValue(true),
                System.ComponentModel.Description("True if vegetation index should be adjusted"),
                DisplayName("Adjust Vegetation Index"), PropertyOrder(40)]
        public bool AdjustVegIndex
        {
            get
            {
                return _adjustVegIndex;
            }
            set
            {
                ChangeProperty(ref _adjustVegIndex, value, "AdjustVegIndex");
            }
        }

        [Category(_ADJUSTMENT_CATEGORY), DefaultValue(true),
                System.ComponentModel.Description("True if CO2 response should be included"),
                DisplayName("Include C02 Response"), PropertyOrder(42)]
        public bool IncludeCO2Response
        {
            get
            {
                return _includeCO2Response;
            }
            set
            {
                ChangeProperty(ref _includeCO2Response, value, "IncludeCO2Response");
            }
        }

        [Category( _BIOMASSRESPONSE_CATEGORY ),
                ObjectDefaultValues(typeof (SpeciesCollection),
                    new[] { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce },
                    new[] { 4.5, 3.0 }),
                Species(SpeciesGroupCode.Pine, 4.5),
                Species(SpeciesGroupCode.Spruce, 3.0),
                Editor(typeof( NonVisibleUITypeEditor ), typeof( UITypeEditor )), 
                DisplayName("SLA"),
                PropertyOrder(50),
                Unit("m2/ton"),
                TypeConverter(typeof(UnitTypeConverter)),
                System.ComponentModel.Description("Projected area of leaves / dry matter of leaves")]
        public SpeciesCollection SLA
        {
            get { return _sla; }
            set { ChangeProperty(ref _sla, value, "SLA"); }
        }

        [Category(_RESPONSEMODIFIER_CATEGORY),
                DisplayName("Intercept"),
                ObjectDefaultValues(typeof (SpeciesCollection),
                    new[] { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce },
                    new[] { 0.2, 0.1 }),
                Species(SpeciesGroupCode.Pine, 0.2),
                Species(SpeciesGroupCode.Spruce, 0.1),
                Editor(typeof( NonVisibleUITypeEditor ), typeof(UITypeEditor)),
                System.ComponentModel.Description("Intercept")]
        public SpeciesCollection C0
        {
            get { return _c0; }
            set { ChangeProperty(ref _c0, value, "C0"); }
        }

        /// <summary>
        /// Unlike the other collections, this default is one value for every species, which matches
        /// the constructor's loop over all keys.
        /// </summary>
        [Category( _RESPONSEMODIFIER_CATEGORY ),
                ObjectDefaultValues(typeof (SpeciesCollection), -3.0),
                Species(SpeciesGroupCode.Pine, -3.0),
                Species(SpeciesGroupCode.Spruce, -3.0),
                Editor(typeof( NonVisibleUITypeEditor ), typeof( UITypeEditor )),
                DisplayName("Min Vegation Index"),
                PropertyOrder(60),
                System.ComponentModel.Description("Minimum vegetation index")]
        public SpeciesCollection VIXmin
        {
            get { return _vixMin; }
            set { ChangeProperty(ref _vixMin, value, "VIXmin"); }
        }

        [Category(_RESPONSEMODIFIER_CATEGORY),
                ObjectDefaultValues(typeof(SpeciesCollection),
                    new[] { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce },
                    new[] { 1.0, 4.0 }),
                Species(SpeciesGroupCode.Pine, 1.0),
                Species(SpeciesGroupCode.Spruce, 4.0),
                Editor(typeof( NonVisibleUITypeEditor ), typeof(UITypeEditor)),
                DisplayName("Max Vegetation Index"),
                PropertyOrder(70),
                System.ComponentModel.Description("Maximum vegetation index")]
        public SpeciesCollection VIXmax
        {
            get { return _vixMax; }
            set { ChangeProperty(ref _vixMax, value, "VIXmax"); }
        }

        [System.ComponentModel.Description("Climate scenario to use"),
                Category( _SCENARIO ),
                DisplayName("Climate Scenario"),
                PropertyOrder(80),
                DefaultValue(null),
                TypeConverter(typeof(ClimateScenarioConverter))]
        public ClimateScenario ClimateScenario
        {
            get { return _climateScenario; }
            set
            {
                var oldValue = _climateScenario;
                try
                {
                    // The stored instance is the one GetScenario returns for the given description
                    // and version, not the object passed in. A null value clears both the stored
                    // and the pending scenario.
                    _climateScenario = value == null ? null :
                        ClimateScenario.GetScenario(value.Description, value.Version);
                    // If the lookup finds nothing, the stored scenario becomes null and the passed
                    // value is kept as pending. For example, a scenario read from file whose
                    // database row is not yet loaded ends up pending, and ClimateScenario returns
                    // null.
                    if (value != null && _climateScenario == null)
                    {
                        _pendingScenario = value;
                    }
                    else
                    {
                        _pendingScenario = null;
                    }
                }
                catch( Exception )
                {
                    // If the lookup throws, the passed value is used as is but also kept as
                    // pending, so a later ResolvePendingScenario repeats the lookup.
                    _climateScenario = value;
                    _pendingScenario = value;
                }
                if (_climateScenario == null)
                {
                    _pendingScenario = value;
                }
                // The notification reports the value that was actually stored, which can be null
                // even when a non-null value was assigned.
                NotifyPropertyChanged(oldValue, _climateScenario, "ClimateScenario");
            }
        }

        ///<summary>
        /// Resolves the pending scenario. Pending scenario is the climate scenario
        /// that has been (correctly) loaded from file but is still considered
        /// as "pending" since it has not been confirmed that a corresponding
        /// database entry exists.
        /// This method should be called whenever it is ensured that the
        /// database entry exists or when it can be left out pending on such a
        /// database read has taken place.
        ///</summary>
        public void ResolvePendingScenario()
        {
            if (_pendingScenario != null)
            {
                // The pending field is cleared before going through the setter. The setter then
                // decides again, and sets the field back to pending if the lookup still fails.
                var scenario = _pendingScenario;
                _pendingScenario = null;
                ClimateScenario = scenario;
            }
        }

        ///<summary>
        /// Forces a climate scenario to the control table. This method should be
        /// used with discreation since it will override any climate scenario
        /// and should not be used on any control tables which are supposed to
        /// be saved to database aftewards.
        ///</summary>
        public void ForceClimateScenario(ClimateScenario scenario)
        {
            // Skips the lookup and raises no property change notification, unlike the
            // ClimateScenario setter.
            _climateScenario = scenario;
            _pendingScenario = null;
        }

        protected override IList<string> GetCategoryNamesToHide()
        {
            if (_applyClimateResponse)
                return base.GetCategoryNamesToHide();
            // With the climate response off, only the model category stays visible, so only the
            // Apply Climate Response flag can be edited.
            return new string[] {_ADJUSTMENT_CATEGORY, _BIOMASSRESPONSE_CATEGORY,
                _RESPONSEMODIFIER_CATEGORY,_SCENARIO};
        }

        public ClimateModelControlTable Clone()
        {
            // MemberwiseClone copies the flags and the pending scenario as they are, and copies
            // the collection and scenario fields as shared references. The next lines replace the
            // shared references.
            var clone = 
              (ClimateModelControlTable)MemberwiseClone();

            // Event handlers are cleared before the property setters below run, because those
            // setters go through ChangeProperty.
            clone.ClearEventHandlers();
            // Each species collection is cloned, so editing the clone's values leaves the original
            // unchanged.
            clone.SLA = _sla.Clone();
            clone.C0 = _c0.Clone();
            clone.VIXmin = _vixMin.Clone();
            clone.VIXmax = _vixMax.Clone();
            // The cloned scenario goes through the setter, so it is looked up again. It may end up
            // stored, or left pending if the lookup fails.
            if (_climateScenario != null)
                clone.ClimateScenario = _climateScenario.Clone();

            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

      /// <summary>
      /// Always reports version 1.
      /// </summary>
      public override int GetLatestVersion()
      {
          return 1;
      }
    }
}
