/*
 * General settings: whether the program looks for a new version when it starts, and whether the
 * result list shows the results of every project or only those of the open one.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.AppSettings
{
    public class GeneralAppSettings : AppSettingsCategorySimple
    {
        public override string GetCategoryName()
        {
            return Resource1.GeneralAppSettings_CategoryName;
        }

        [DefaultValue(true)]
        [ResourceCategory("GeneralAppSettings_Category_Updates")]
        [ResourceDisplayName("GeneralAppSettings_CheckForUpdates")]
        public bool CheckForUpdates { get; set; }

        [DefaultValue(false)]
        [ResourceCategory("GeneralAppSettings_Category_Project_Handling")]
        [ResourceDisplayName("GeneralAppSettings_ShowAllResults")]
        public bool ShowAllResults { get; set; }
    }
}
