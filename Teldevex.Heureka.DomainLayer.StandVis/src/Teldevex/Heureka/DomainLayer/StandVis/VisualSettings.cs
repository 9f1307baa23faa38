/*
 * Holds the stand visualization's display settings as a configuration control table marked not
 * user-editable: colors for the ground and for ingrown trees, plus limits on the polygon area and
 * tree count drawn in the 2D and 3D views. Each setter changes state and raises notification only
 * when the new value differs from the stored one. The color setters pass the old and new values to
 * NotifyPropertyChanged, while the two limits go through ChangeProperty with a reference to their
 * field. The color category is reported as a category to hide.
 */
using System.ComponentModel;
using System.Drawing;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.StandVis {
    [ControlTable(UserEditable = false, Category = ControlCategoryType.ControlCategory)]
    [Description("Visual Settings")]
    public class VisualSettings : ControlTable {
        private const string _COLOR_CATEGORY = "Colors";
        private const string _PLOTTING_RESTRICTIONS_CATEGORY = "Plotting restrictions";

        private Color _groundColor; 
        private Color _ingrowthColor;
        private double _maxAreaPlotted;
        private int _maxStemsPlotted;

        /// <summary>
        /// Starts the limits at the same values as their DefaultValue attributes, 1 ha and 10000
        /// trees; both colors keep the default Color value.
        /// </summary>
        public VisualSettings() {
            _maxAreaPlotted = 1;
            _maxStemsPlotted = 10000;
        }

        public override int GetLatestVersion() {
            return 1;
        }


        [Description("Color for the ground")]
        [DefaultValue(-1)]
        [Category(_COLOR_CATEGORY)]
        public Color GroundColor {                        
            get { return _groundColor; }
            set {
                // Assigning the color already stored does nothing, so no change notification is
                // raised.
                if (value != _groundColor) {
                    Color oldValue = _groundColor;
                    _groundColor = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        [Description("Color for ingrown trees")]
        [Category(_COLOR_CATEGORY)]
        public Color IngrowthTreeColor {
            get { return _ingrowthColor; }
            set {
                if (value != _ingrowthColor) {
                    Color oldValue = _ingrowthColor;
                    _ingrowthColor = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }
        
        [Category(_PLOTTING_RESTRICTIONS_CATEGORY)]
        [DisplayName("Max Area Plotted")]
        [DefaultValue(1d)]
        [Description("Max treatment unit area (polygon area), ha, to plot in 2D and 3D view. If area is larger, plotted area is reduced to a 1 ha square.")]
        public double MaxAreaPlotted {
            get { return _maxAreaPlotted; }
            set {
                // Exact double comparison: setting 1.0 while 1.0 is stored raises no notification,
                // but any differing value does.
                if (value != _maxAreaPlotted) {                    
                    ChangeProperty(ref _maxAreaPlotted, value);
                }
            }
        }

        [DisplayName("Max Number of Trees Plotted")]
        [Category(_PLOTTING_RESTRICTIONS_CATEGORY)]
        [DefaultValue(10000)]
        [Description("Max number of (visual) trees to plot in 2D or 3D. If number of trees is larger, plotted area is reduced to a 1 ha square.")]        
        public int MaxStemsPlotted {
            get { return _maxStemsPlotted; }
            set {
                if (value != _maxStemsPlotted) {                    
                    ChangeProperty(ref _maxStemsPlotted, value);
                }
            }
        }
        


        /// <summary>
        /// Only the colors category is named here, so the plotting restrictions category is not in
        /// the list of categories to hide.
        /// </summary>
        protected override IList<string> GetCategoryNamesToHide(){
            return new string[] { _COLOR_CATEGORY };
        }
    }
}
