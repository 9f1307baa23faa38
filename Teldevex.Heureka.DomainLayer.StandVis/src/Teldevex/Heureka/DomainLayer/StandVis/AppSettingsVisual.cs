/*
 * Holds the user's visual settings: ground colour, limits on plotted area and stem count, and
 * whether textures load at startup. Each setter stores the value and calls OnPropertyChanged with
 * the property name only when the value differs, so assigning the same value again raises nothing.
 * The attributes give display names and categories as resource keys, and GetCategoryName supplies
 * the name of the whole group.
 */
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    using System.ComponentModel;
    using Teldevex.Heureka.BaseLayer.AppSettings;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.BaseLayer.Utilities;

    public class AppSettingsVisual : AppSettingsCategorySimple
    {
        private Color _groundColor;
        private double _maxAreaPlotted;
        private int _maxStemsPlotted;
        private bool _autoLoadTextures;
        /// <summary>
        /// These are resource keys, not display text; each property passes one of them to
        /// ResourceCategory to pick its group.
        /// </summary>
        private const string Visualiation3D = "AppSettingsVisual_Category_Visualization3D";
        private const string Plotting = "AppSettingsVisual_Category_Plotting";

        public override string GetCategoryName()
        {
            return Properties.Resources.AppSettingsVisual_Visualization;
        }

        [DefaultColor(164, 178, 164)]
        [ResourceDisplayName("AppSettingsVisual_GroundColor")]
        [ResourceCategory(Visualiation3D)]
        public Color GroundColor
        {
            get
            {
                return _groundColor;
            }

            set
            {
                // Color equality also compares whether a colour is named, so Color.Red replacing
                // an ARGB value of 255,255,0,0 still counts as a change and raises the event.
                if (value != _groundColor)
                {
                    _groundColor = value;
                    this.OnPropertyChanged("GroundColor");
                }
            }
        }


        [ResourceDisplayName("AppSettingsVisual_MaxAreaPlotted")]
        [ResourceCategory(Plotting)]
        [DefaultValue(1d)]
        public double MaxAreaPlotted
        {
            get
            {
                return this._maxAreaPlotted;
            }

            set
            {
                // double.Equals treats NaN as equal to NaN, so assigning NaN twice notifies once,
                // whereas != would report every NaN assignment as a change.
                if (!value.Equals(this._maxAreaPlotted))
                {
                    this._maxAreaPlotted = value;
                    this.OnPropertyChanged("MaxAreaPlotted");
                }
            }
        }


        [ResourceDisplayName("AppSettingsVisual_MaxStemsPlotted")]
        [ResourceCategory(Plotting)]
        [DefaultValue(10000)]
        public int MaxStemsPlotted
        {
            get
            {
                return this._maxStemsPlotted;
            }

            set
            {
                if (value != this._maxStemsPlotted)
                {
                    this._maxStemsPlotted = value;
                    this.OnPropertyChanged("MaxStemsPlotted");
                }
            }
        }


        [ResourceDisplayName("AppSettingsVisual_LoadTexturesOnStartup")]
        [ResourceCategory(Visualiation3D)]
        [DefaultValue(false)]
        public bool LoadTexturesOnStartup
        {
            get
            {
                return this._autoLoadTextures;
            }

            set
            {
                if (value != this._autoLoadTextures)
                {
                    this._autoLoadTextures = value;
                    this.OnPropertyChanged("LoadTexturesOnStartup");
                }
            }
        }

    }
}
