/*
 * Builds the map settings page: a DotSpatial projection picker is placed in a panel at
 * construction, and the web map combo box is filled by loading a plugin assembly from disk and
 * calling its static method through reflection. DefaultProjectionInfo passes straight through to
 * the picker, SelectedWebMap turns the combo's zero-based index into a one-based number with -1
 * for none, and AutoBackgroundLayer maps the three radio buttons to WebMapSetting values. The
 * combo box is enabled only while the specific-map radio button is checked, kept in step by both
 * its CheckedChanged handler and the AutoBackgroundLayer setter.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.GIS2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.AppSettings.UI {
    public partial class MapSettingsControl:UserControl {
        public MapSettingsControl() {
            InitializeComponent();

            // The projection picker is created here rather than in InitializeComponent, so
            // DefaultProjectionInfo only works after this call.
            loadProjectionInfos();
            loadWebMaps();
        }

        private void loadWebMaps() {
            try {
                // A failed extraction is shown in an error dialog and the search still runs over
                // whatever directories are listed.
                DotSpatialPluginHandler.ExtractPlugins();
            } catch (Exception ex) {
                new ErrorDialog(ex, true).ShowDialog(this);
            }

            List<string> directories = new List<string>(DotSpatialPluginHandler.PluginDirectories);
            string providedDirectory = AppSettingsManager.Settings<DirectorySettings>().DotSpatialPluginsDirectory;
            // The user-configured directory is searched after the built-in plugin directories.
            if (!string.IsNullOrWhiteSpace(providedDirectory))
                directories.Add(providedDirectory);

            string dllName = "DotSpatial.Plugins.HeurekaWebMap.dll";
            // The first directory containing the DLL ends the search even if the type or method is
            // missing; if no directory has it, the combo box stays empty.
            foreach (string directory in directories) {
                string dllPath = Path.Combine(directory, dllName);
                if (File.Exists(dllPath)) {
                    Assembly pluginAssembly = Assembly.LoadFile(dllPath);
                    Type pluginType = pluginAssembly.GetType("DotSpatial.Plugins.HeurekaWebMap.HeurekaWebMapPlugin");
                    if (pluginType == null) break;
                    MethodInfo getAvailableMapsMethod = pluginType.GetMethod("GetAvailableWebMaps", BindingFlags.Static | BindingFlags.Public);
                    if (getAvailableMapsMethod == null) break;

                    // The static method is invoked with no instance and no arguments, and its
                    // result is bound directly as the combo's items.
                    string[] webmaps = (string[])getAvailableMapsMethod.Invoke(null, null);
                    _webMapComboBox.DataSource = webmaps;
                    break;
                }
            }
        }

        private void loadProjectionInfos() {
            _projectionControl = new DotSpatial.Projections.Forms.ProjectionSelectControl();
            _projectionControl.Dock = DockStyle.Fill;
            _projectionPanel.Controls.Add(_projectionControl);
        }

        public DotSpatial.Projections.ProjectionInfo DefaultProjectionInfo {
            get { return _projectionControl.SelectedCoordinateSystem; }
            set { _projectionControl.SelectedCoordinateSystem = value; }
        }

        public int SelectedWebMap {
            get {
                // Example: index 0 gives 1; no selection (-1) gives -1.
                if (_webMapComboBox.SelectedIndex != -1)
                    return _webMapComboBox.SelectedIndex + 1;
                else
                    return -1;
            }
            set {
                // Example: value 1 selects index 0; value 0 or any negative value gives -1,
                // clearing the selection.
                _webMapComboBox.SelectedIndex =  Math.Max(-1, value - 1) ;
            }
        }

        public WebMapSetting AutoBackgroundLayer {
            get {
                // If no radio button is checked, None is returned as well.
                if (_noMapRadioButton.Checked)
                    return WebMapSetting.None;
                else if (_specificMapRadioButton.Checked)
                    return WebMapSetting.UseSpecific;
                else if (_lastMapRadioButton.Checked)
                    return WebMapSetting.RememberPrevious;
                else
                    return WebMapSetting.None;
            }
            set {
                // Any other enum value leaves the radio buttons as they were.
                switch (value) {
                    case WebMapSetting.None: _noMapRadioButton.Checked = true; break;
                    case WebMapSetting.UseSpecific: _specificMapRadioButton.Checked = true; break;
                    case WebMapSetting.RememberPrevious: _lastMapRadioButton.Checked = true; break;
                }

                // Called directly because CheckedChanged does not fire when the chosen button was
                // already checked.
                updateCheckBoxEnable();
            }
        }

        /// <summary>
        /// This fires on both checking and unchecking, so picking another button also disables the
        /// combo box.
        /// </summary>
        private void _specificMapRadioButton_CheckedChanged(object sender, EventArgs e) {
            updateCheckBoxEnable();
        }

        private void updateCheckBoxEnable() {
            _webMapComboBox.Enabled = _specificMapRadioButton.Checked;
        }
    }
}
