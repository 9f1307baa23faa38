/*
 * The settings of the user interface: its language, whether simulation results are shown rounded,
 * the simple user interface and the hiding of the analysis area pane. A change of language or of
 * rounding is announced through PropertyChanged, so open windows can follow it.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.AppSettings
{
    public class InterfaceSettings : AppSettingsCategorySimple
    {
        public enum Language
        {
            English,
            Swedish
        }

        private Language _culture;
        private bool _roundSimulationDecimals;

        public override string GetCategoryName()
        {
            return Resource1.InterfaceSettings_CategoryName;
        }

        [DefaultValue(Language.English)]
        [ResourceDisplayName("InterfaceSettings_Culture")]
        public Language Culture
        {
            get { return _culture; }
            set
            {
                if (_culture == value)
                    return;
                _culture = value;
                OnPropertyChanged(nameof(Culture));
            }
        }

        [DefaultValue(true)]
        [ResourceDisplayName("InterfaceSettings_RoundSimulationDecimals")]
        public bool RoundSimulationDecimals
        {
            get { return _roundSimulationDecimals; }
            set
            {
                if (_roundSimulationDecimals == value)
                    return;
                _roundSimulationDecimals = value;
                OnPropertyChanged(nameof(RoundSimulationDecimals));
            }
        }

        [DefaultValue(false)]
        [ResourceDisplayName("InterfaceSettings_SimpleUI")]
        public bool SimpleUI { get; set; }

        [DefaultValue(false)]
        [ResourceDisplayName("InterfaceSettings_AutohideAnalysisArea")]
        public bool AutohideAnalysisArea { get; set; }

        /// <summary>
        /// The name of the culture of Culture, as CultureInfo takes it.
        /// </summary>
        public string CultureString()
        {
            return Culture == Language.Swedish ? "sv-SE" : "en-US";
        }
    }
}
