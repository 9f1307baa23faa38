/*
 * Keeps the map options in the configuration store named MapAppSettings and moves them to and from
 * a MapSettingsControl. getControl creates the control once and refills it from the stored values
 * on every call; IsValid checks that a projection is chosen; Save copies the control's values back
 * through the properties. Every property reads its key from the store with a fallback default, and
 * every setter writes its key and saves the store straight away, so no separate flush step is
 * needed.
 */
using System.Windows.Forms;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.AppSettings.UI;

namespace Teldevex.Heureka.DomainLayer.AppSettings
{
    /// <summary>
    /// Application settings for map visualization.
    /// </summary>
    public class MapAppSettings : AppSettingsCategory
    {
        /// <summary>
        /// Obtained once in the constructor; every property reads and writes through it.
        /// </summary>
        private ConfigurationStore _store;
        private const int DefaultProjectionEpsg = 3021;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapAppSettings"/> class.
        /// </summary>
        public MapAppSettings()
        {
            _store = BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("MapAppSettings");
        }

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        /// <returns>The name of the category.</returns>
        public override string GetCategoryName()
        {
            return Properties.Resources.MapAppSettings_CategoryName;
        }

        /// <summary>
        /// Retrieves a control for the category.
        /// </summary>
        /// <returns>The control for the category.</returns>
        protected override Control getControl()
        {
            if (CurrentControl == null)
            {
                CurrentControl = new MapSettingsControl();
            }

            // This runs on every call, so edits left in the control without Save are overwritten
            // with the stored values.
            MapSettingsControl control = CurrentControl as MapSettingsControl;
            if (control != null)
            {
                control.DefaultProjectionInfo = DefaultProjectionInfo;
                control.AutoBackgroundLayer = AutoBackgroundLayer;
                // The index is stored 1-based: a stored 0 becomes combo index -1, so nothing is
                // selected, and a stored 3 selects the third map.
                control.SelectedWebMap = this.SpecificBackgroundLayerIndex;
            }

            return CurrentControl;
        }

        /// <inheritdoc />
        public override bool IsValid()
        {
            // Before the control exists there is nothing to check; afterwards the page is valid
            // only while the projection selector returns a projection.
            return CurrentControl == null || ((MapSettingsControl)(CurrentControl)).DefaultProjectionInfo != null;
        }

        /// <summary>
        /// Save.
        /// </summary>
        public override void Save()
        {
            // Each assignment below writes and saves the store on its own, so Save persists three
            // times; if no control was ever created, nothing changes.
            var ctrl = CurrentControl as MapSettingsControl;
            if (ctrl != null)
            {
                // Save values.
                this.DefaultProjectionInfo = ctrl.DefaultProjectionInfo;
                this.AutoBackgroundLayer = ctrl.AutoBackgroundLayer;
                this.SpecificBackgroundLayerIndex = ctrl.SelectedWebMap;
            }
        }

        /// <summary>
        /// Gets the configuration object for the category.
        /// </summary>
        public override object Configuration
        {
            get { return this; }
        }

        /// <summary>
        /// Gets or sets the default projection of the forest data.
        /// </summary>
        public ProjectionInfo DefaultProjectionInfo
        {
            get
            {
                // The projection is rebuilt from the stored EPSG code on every read, with
                // DefaultProjectionEpsg as the fallback.
                return ProjectionInfo.FromEpsgCode(_store.GetInt32("DefaultProjectionEpsg", DefaultProjectionEpsg));
            }

            set
            {
                // A projection with authority code 0 has no EPSG code to store, so it is ignored
                // and the previous value stays.
                if (value.AuthorityCode == 0)
                {
                    return;
                }

                _store.SetInt32("DefaultProjectionEpsg", value.AuthorityCode);
                _store.Save();
            }
        }

        /// <summary>
        /// Gets or sets the background layer to use.
        /// </summary>
        public WebMapSetting AutoBackgroundLayer 
        {
            get
            {
                // Stored as the enum's integer value; 2 is the fallback when nothing is stored.
                return (WebMapSetting)_store.GetInt32("AutoBackgroundLayer", 2);
            }

            set
            {
                _store.SetInt32("AutoBackgroundLayer", (int)value);
                _store.Save();
            }
        }

        /// <summary>
        /// Gets or sets the specifig background layer.
        /// </summary>
        public int SpecificBackgroundLayerIndex
        {
            get
            {
                return _store.GetInt32("SpecificBackgroundLayerIndex", 0);
            }

            set
            {
                _store.SetInt32("SpecificBackgroundLayerIndex", value);
                _store.Save();
            }
        }

        /// <summary>
        /// Gets or sets the name of the background layer that was last in use.
        /// </summary>
        public string PreviousBackgroundLayerName
        {
            get
            {
                return _store.GetString("PreviousBackgroundLayerName", string.Empty);
            }

            set
            {
                // Null is stored as an empty string, which matches what the getter returns when
                // nothing is stored.
                _store.SetString("PreviousBackgroundLayerName", value ?? string.Empty);
                _store.Save();
            }
        }
    }
}
