/*
 * Builds the map settings page from a DotSpatial projection selector added in code and a list of
 * web map names read from a plugin assembly. It exposes the choices as the values MapAppSettings
 * stores. The three radio buttons map onto WebMapSetting values, and the web map list is enabled
 * only while the specific-map option is checked. SelectedWebMap converts between the list's
 * 0-based index and a 1-based stored number.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.GIS2;
using System.Reflection;
using System.IO;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.AppSettings.UI
{
    /// <summary>
    /// Control for application settings for map visualization.
    /// </summary>
    public partial class MapSettingsControl : UserControl
    {
        /// <summary>
        /// Created in loadProjectionInfos rather than in InitializeComponent, and docked to fill
        /// _projectionPanel.
        /// </summary>
        private global::DotSpatial.Projections.Forms.ProjectionSelectControl _projectionControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapSettingsControl"/> class.
        /// </summary>
        public MapSettingsControl()
        {
            InitializeComponent();
            loadProjectionInfos();
            loadWebMaps();
        }

        private void loadWebMaps()
        {
            try
            {
                // A failure here is shown to the user, and loading then continues with whatever
                // plugin files can be found.
                DotSpatialPluginHandler.ExtractPlugins();
            }
            catch (Exception exc)
            {
                ErrorDialog eDialog = new ErrorDialog(exc, true);
                eDialog.ShowDialog(this);
            }

            var pluginDirs = new List<string>(DotSpatialPluginHandler.PluginDirectories);
            // The configured plugin directory is searched after the built-in ones, and only when
            // it is not blank.
            var dotSpatialPluginDir = AppSettingsManager.Settings<DirectorySettings>().DotSpatialPluginsDirectory;

            if (!string.IsNullOrWhiteSpace(dotSpatialPluginDir))
            {
                pluginDirs.Add(dotSpatialPluginDir);
            }

            string fileName = "DotSpatial.Plugins.HeurekaWebMap.dll";

            // The first directory holding the DLL wins, and the loop stops there even if the
            // method is missing; if no directory has the DLL, the list stays empty.
            foreach (string dir in pluginDirs)
            {
                string file = Path.Combine(dir, fileName);
                if (File.Exists(file))
                {
                    Assembly dll = Assembly.LoadFile(file);
                    Type type = dll.GetType("DotSpatial.Plugins.HeurekaWebMap.HeurekaWebMapPlugin");

                    MethodInfo method = type == null ? null : type.GetMethod(
                        "GetAvailableWebMaps",
                        BindingFlags.Public | BindingFlags.Static);

                    if (method != null)
                    {
                        // The static method is called with no arguments, and the returned names
                        // become the list items in the order returned.
                        string[] objResult = (string[])method.Invoke(null, null);
                        _webMapComboBox.DataSource = objResult;
                    }

                    break;
                }
            }
        }

        private void loadProjectionInfos()
        {
            _projectionControl = new DotSpatial.Projections.Forms.ProjectionSelectControl();
            this._projectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            _projectionPanel.Controls.Add(_projectionControl);
        }

        /// <summary>
        /// Retrieves or sets the ProjectionSelectControl selected projection info.
        /// </summary>
        public ProjectionInfo DefaultProjectionInfo
        {
            get
            {
                return _projectionControl.SelectedCoordinateSystem;
            }

            set
            {
                _projectionControl.SelectedCoordinateSystem = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected web map.
        /// </summary>
        public int SelectedWebMap
        {
            get
            {
                // Stored numbers are 1-based: list index 0 gives 1, index 2 gives 3, and no
                // selection gives -1.
                return _webMapComboBox.SelectedIndex != -1 ? _webMapComboBox.SelectedIndex + 1 : -1;
            }

            set
            {
                // This is the reverse mapping: 3 selects index 2, while 0 or any negative number
                // clears the selection; the value must not exceed the number of loaded maps, or
                // the ComboBox rejects the index.
                _webMapComboBox.SelectedIndex = Math.Max(-1, value - 1);
            }
        }

        /// <summary>
        /// Gets or sets the web map setting.
        /// </summary>
        public WebMapSetting AutoBackgroundLayer
        {
            get
            {
                if (_noMapRadioButton.Checked)
                {
                    return WebMapSetting.None;
                }
                else if (_specificMapRadioButton.Checked)
                {
                    return WebMapSetting.UseSpecific;
                }
                else if (_lastMapRadioButton.Checked)
                {
                    return WebMapSetting.RememberPrevious;
                }
                // Reached when no radio button is checked, which is read as None.
                return WebMapSetting.None;
            }

            set
            {
                switch (value)
                {
                    case WebMapSetting.None:
                        _noMapRadioButton.Checked = true;
                        break;

                    case WebMapSetting.UseSpecific:
                        _specificMapRadioButton.Checked = true;
                        break;

                    case WebMapSetting.RememberPrevious:
                        _lastMapRadioButton.Checked = true;
                        break;
                }

                // Run even when no button changes, for example for a value outside the three
                // cases, so the list's enabled state always matches the specific-map button.
                updateCheckBoxEnable();
            }
        }

        private void _specificMapRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            updateCheckBoxEnable();
        }

        private void updateCheckBoxEnable()
        {
            // Called by both the radio button's CheckedChanged handler and the AutoBackgroundLayer
            // setter.
            _webMapComboBox.Enabled = _specificMapRadioButton.Checked;
        }
    }
}
