/*
 * Exposes land-use settings as a control table edited through a property grid: the land use
 * configuration, the default number of years a stand stays in a transition class, and three flags
 * for forest fuel extraction and for counting deforestation and afforestation volume in final
 * felling. The years value has no field here; it is read from and written to the configuration
 * object, so that object must be set before the years property is used. The hand-written setters
 * mark the table Changed and raise a property-change notice only when the value really differs.
 * Cloning is shallow, so copies share one configuration instance.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.LandUse;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.LandUse
{
    /// <summary>
    /// Summary description for LandUseControlTable.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    [Description("Land Use")]
    [ControlTable(AddAutomatically = true, Category = ControlCategoryType.ControlCategory)]
    public class LandUseControlTable : ControlTable, System.ICloneable
    {
        #region private property members

        /// <summary>
        /// Backs LandUseConfiguration and also holds the value shown as YearsInTransitionClass,
        /// since the table keeps no separate field for the years.
        /// </summary>
        private LandUseConfiguration _configuration;
        private bool _forestFuelExtraction;
        private bool _includeDeforestationInFellingVolume;
        private bool _includeAfforestationInFellingVolume;

        /// <summary>
        /// Category name shared by every property of the table, so the grid groups all of them
        /// under one heading.
        /// </summary>
        private const string _LAND_USE_CATEGORY = "1. Land Use";

        #endregion //private property members

        #region public properties

        [Description(@"Land Use Configuration")]
        [Category(_LAND_USE_CATEGORY)]
        [ObjectDefaultValues(typeof(LandUseConfiguration))]
        [DisplayName(@"Land Use Configuration")]
        [Browsable(true)]
        [Editor(typeof(LandUseConfigurationEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        public LandUseConfiguration LandUseConfiguration
        {
            get { return _configuration; }
            // Goes through the base ChangeProperty helper, unlike the other setters, which compare
            // the values, set Changed and notify by hand.
            set { ChangeProperty(ref _configuration, value, @"LandUseConfiguration"); }
        }

        /// <summary>
        /// Any land conversion carried out in a simulation with this stand conditions model will take 
        /// this many years. After that time the stand will change land class from transition to i.e crop 
        /// field or forest.
        /// </summary> 
        [Description(@"Default number of years a stand will remain in a transition class after land use changed, unless otherwise specified in the transition configuration")]
        [Category(_LAND_USE_CATEGORY)]
        [DefaultValue(20)]
        [DisplayName(@"Default Years in Transition Class")]
        [Browsable(true)]
        public int YearsInTransitionClass
        {
            get
            {
                // Reads straight from the configuration, so LandUseConfiguration must be set
                // first; the DefaultValue of 20 is attribute metadata and does not set the stored
                // value.
                return _configuration.DefaultYearsInTransition;
            }
            set
            {
                // The old value is captured before the write so the comparison below can decide
                // whether to flag a change; writing an equal value leaves the configuration as it
                // was. Example: 20 to 25 sets Changed and notifies with (20, 25), while 20 to 20
                // does neither.
                int oldValue = _configuration.DefaultYearsInTransition;

                _configuration.DefaultYearsInTransition = value;

                if (oldValue != value)
                {
                    Changed = true;
                    NotifyPropertyChanged(oldValue, value, @"YearsInTransitionClass");
                }
            }
        }

        [Description(@"Should biofuel be extracted when final fellings are performed during transition from forest to cropland, grassland or settlement")]
        [Category(_LAND_USE_CATEGORY)]
        [DefaultValue(false)]
        [DisplayName(@"Extract Forest Fuel")]
        public bool ForestFuelExtraction 
        {
            get
            {
                return _forestFuelExtraction;
            }

            set
            {
                // Guarding on inequality means assigning the same value again neither sets Changed
                // nor raises a notice.
                if (_forestFuelExtraction != value)
                {
                    _forestFuelExtraction = value;
                    Changed = true;
                    // The new value differs from the old one and is a bool, so the old value must
                    // be !value and is passed directly.
                    NotifyPropertyChanged(!value, value, @"ForestFuelExtraction");
                }
            }
        }

        [Description(@"Should volume of trees removed by deforestation caused by change of land use class be included when determining ordinary final felling volume")]
        [Category(_LAND_USE_CATEGORY)]
        [DefaultValue(true)]
        [DisplayName(@"Include Deforestation in Felling Volume")]
        public bool IncludeDeforestationInFellingVolume 
        { 
            get
            {
                return _includeDeforestationInFellingVolume;
            }

            set
            {
                // Same compare, set, flag and notify pattern as ForestFuelExtraction, with !value
                // standing for the previous value.
                if (_includeDeforestationInFellingVolume != value)
                {
                    _includeDeforestationInFellingVolume = value;
                    Changed = true;
                    NotifyPropertyChanged(!value, value, @"IncludeDeforestationInFellingVolume");
                }
            } 
        }

        [Description(@"Should volume of trees added by afforestation caused by change of land use class be included when determining ordinary final felling volume")]
        [Category(_LAND_USE_CATEGORY)]
        [DefaultValue(true)]
        [DisplayName(@"Include Afforestation in Felling Volume")]
        public bool IncludeAfforestationInFellingVolume
        {
            get
            {
                return _includeAfforestationInFellingVolume;
            }

            set
            {
                // Same pattern again; Changed is set only on a real toggle.
                if (_includeAfforestationInFellingVolume != value)
                {
                    _includeAfforestationInFellingVolume = value;
                    Changed = true;
                    NotifyPropertyChanged(!value, value, @"IncludeAfforestationInFellingVolume");
                }
            }
        }
        #endregion

        #region public methods

        #region IClonable members

        /// <summary>
        /// Clone object into new object.
        /// </summary>
        /// <returns>Cloned object.</returns>
        public LandUseControlTable Clone()
        {
            // MemberwiseClone is shallow: the copy shares the same LandUseConfiguration instance,
            // so setting YearsInTransitionClass on either table changes the value the other
            // reports, while the three flags are copied independently.
            return (LandUseControlTable)MemberwiseClone();
        }

        #region ICloneable members

        object System.ICloneable.Clone()
        {
            // Non-generic ICloneable entry point that delegates to the typed Clone.
            return Clone();
        }

        #endregion
        #endregion

        /// <summary>
        /// GetLatestVersion
        /// </summary>
        public override int GetLatestVersion()
        {
            // Fixed at 1, the only version this table reports.
            return 1;
        }

        #endregion //public methods
    }
}
