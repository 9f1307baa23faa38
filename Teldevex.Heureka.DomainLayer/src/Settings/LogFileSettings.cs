/*
 * Defines the litter-logging settings category: a switch that enables litter logging and the
 * directory it uses. Both are grouped under one resource-named category, and the category title
 * also comes from resources.
 */
namespace Teldevex.Heureka.DomainLayer.Settings {
    using System.ComponentModel;
    using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
    using Teldevex.Heureka.BaseLayer.Utilities;

    public class LogFileSettings : AppSettingsCategorySimple {

        public override string GetCategoryName() {
            return Properties.Resources.LogFileSettings_CategoryName;
        }

        #region Litter

        /// <summary>
        /// This resource key is shared by both properties' ResourceCategory attributes, so the two
        /// appear together in one group.
        /// </summary>
        private const string LitterLogging = "LogFileSettings_Category_LitterLogging";

        [DefaultValue(false)]
        [ResourceCategory(LitterLogging)]
        [ResourceDisplayName("LogFileSettings_LogLitter")]
        public bool LogLitter { get; set; }

        [DefaultValue("")]
        [ResourceCategory(LitterLogging)]
        [ResourceDisplayName("LogFileSettings_LitterLogDirectory")]
        public string LitterLogDirectory { get; set; }
        #endregion
    }
}
