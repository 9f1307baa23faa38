/*
 * Holds logging options as plain properties that the AppSettingsCategorySimple base presents
 * through their attributes. These are a switch and a directory for litter logging, grouped under
 * one resource-keyed category, plus a tree log directory.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.AppSettings;

public class LogFileSettings : AppSettingsCategorySimple {
    #region Constants
    private const string LitterLogging = "LogFileSettings_Category_LitterLogging";
    #endregion

    #region Methods
    public override string GetCategoryName() {
        return Resources.LogFileSettings_CategoryName;
    }
    #endregion

    #region Properties

    [DefaultValue(false)]
    [ResourceCategory(LitterLogging)]
    [ResourceDisplayName("LogFileSettings_LogLitter")]
    public bool LogLitter { get; set; }

    [DefaultValue("")]
    [ResourceCategory(LitterLogging)]
    [ResourceDisplayName("LogFileSettings_LitterLogDirectory")]
    public string LitterLogDirectory { get; set; }

    /// <summary>
    /// Browsable(false) hides this from the property grid while it stays an ordinary settable
    /// property.
    /// </summary>
    [DefaultValue("")]
    [Browsable(false)]
    public string TreeLogDirectory { get; set; }

    #endregion
}
