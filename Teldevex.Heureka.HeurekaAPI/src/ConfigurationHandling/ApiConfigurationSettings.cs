/*
 * Points the configuration at a caller-supplied folder and sets the common directory to that
 * folder's Common subfolder. For example, folder X gives X\Common.
 */
using System.IO;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.HeurekaAPI.ConfigurationHandling
{
    public class ApiConfigurationSettings
    {
        public static void SetApplicationConfiguration(string folderPath)
        {
            Configuration.SetCustomPath(folderPath);
            AppSettingsManager.Settings<DirectorySettings>().CommonDirectory = Path.Combine(folderPath, @"Common");
        }
    }
}
