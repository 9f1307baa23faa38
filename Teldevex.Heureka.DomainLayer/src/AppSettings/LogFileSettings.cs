/*
 * Holds the log file options as plain auto-properties: a switch for litter logging, the directory
 * litter logs go to, and a tree log directory. The resource-key attributes put the two litter
 * settings in one labelled category, while the tree log directory is marked Browsable(false) so
 * property grids do not show it.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.AppSettings;

namespace Teldevex.Heureka.DomainLayer.AppSettings
{
    /// <summary>
    /// Application settings for log files.
    /// </summary>
    public class LogFileSettings : AppSettingsCategorySimple
    {
        /// <summary>
        /// This is a resource key, not display text; both litter properties pass it to
        /// ResourceCategory so they appear in the same group.
        /// </summary>
        private const string LitterLogging = "LogFileSettings_Category_LitterLogging";

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        /// <returns>The category name.</returns>
        public override string GetCategoryName()
        {
            return Properties.Resources.LogFileSettings_CategoryName;
        }

        /// <summary>
        /// Gets or sets the value indicating whether litters should be logged.
        /// </summary>
        [DefaultValue(false)]
        [BaseLayer.Utilities.ResourceCategory(LitterLogging)]
        [BaseLayer.Utilities.ResourceDisplayName("LogFileSettings_LogLitter")]
        public bool LogLitter { get; set; }

        /// <summary>
        /// Gets or sets the directory to use for writing litter logs.
        /// </summary>
        [DefaultValue("")]
        [BaseLayer.Utilities.ResourceCategory(LitterLogging)]
        [BaseLayer.Utilities.ResourceDisplayName("LogFileSettings_LitterLogDirectory")]
        public string LitterLogDirectory { get; set; }

        /// <summary>
        /// Gets or sets the directory to use for writing tree logs.
        /// </summary>
        [DefaultValue("")]
        [Browsable(false)]
        public string TreeLogDirectory { get; set; }
    }
}
