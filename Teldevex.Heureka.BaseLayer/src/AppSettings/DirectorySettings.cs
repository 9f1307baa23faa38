/*
 * Where the program keeps its files. The common directory holds shared sub-directories (plugins,
 * templates, logs, optimization models and so on); while it is not set, it is a folder named
 * after the program in the user's documents. Sub-directories are only named here: the callers
 * create them when they need them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.AppSettings
{
    public class DirectorySettings : AppSettingsCategorySimple
    {
        public override string GetCategoryName()
        {
            return Resource1.DirectorySettings_Name;
        }

        [DefaultValue("")]
        [ResourceCategory("DirectorySettings_Category")]
        [ResourceDisplayName("DirectorySettings_CommonDirectory")]
        public string CommonDirectory { get; set; }

        [DefaultValue("")]
        [ResourceCategory("DirectorySettings_Category")]
        [ResourceDisplayName("DirectorySettings_ProjectsDirectory")]
        public string ProjectsDirectory { get; set; }

        [DefaultValue("")]
        [ResourceCategory("DirectorySettings_Category")]
        [ResourceDisplayName("DirectorySettings_DotSpatialPluginsDirectory")]
        public string DotSpatialPluginsDirectory { get; set; }

        /// <summary>
        /// The folder in a project's directory that holds the project's optimization models (the
        /// one the model manager's open dialog recognises).
        /// </summary>
        [Browsable(false)]
        public string ProjectModelsRelativePath => "ProjectModels";

        public string GetCommonDirectory()
        {
            if (!string.IsNullOrEmpty(CommonDirectory))
                return CommonDirectory;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Application.ProductName);
        }

        public string GetCommonSubDirectory(string name)
        {
            return Path.Combine(GetCommonDirectory(), name);
        }
    }
}
