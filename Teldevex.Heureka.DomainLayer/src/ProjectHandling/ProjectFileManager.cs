/*
 * Where project files go and what they are called: every project lives in its own folder, named
 * like the project, as <folder>/<name>/<name>.<extension>, the application's
 * ProjectFileExtension of App.config (HeuLTP here). Gives the default folder (Projects in the
 * common directory), the folders of the recent projects, free project names, and the checks of a
 * name and a location for a new project. The recent databases are in
 * ProjectFileManager.RecentDatabases.cs.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public static partial class ProjectFileManager
    {
        public static string ProjectExtension => ConfigurationManager.AppSettings["ProjectFileExtension"];

        public static string ProjectFileFilter => "Project files (*." + ProjectExtension + ")|*." + ProjectExtension;

        public static string DefaultDirectory => AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Projects");

        public static string BuildProjectFilename(string directory, string projectName)
        {
            return Path.Combine(directory, projectName, projectName + "." + ProjectExtension);
        }

        /// <summary>
        /// The base name followed by the first number from 1 whose project folder does not exist
        /// in the directory yet.
        /// </summary>
        public static string GenerateProjectName(string directory, string baseName)
        {
            int i = 1;
            while (Directory.Exists(Path.Combine(directory, baseName + i)))
                i++;
            return baseName + i;
        }

        /// <summary>
        /// The folders of the recent projects, most recent first, and the default folder last;
        /// never empty.
        /// </summary>
        public static string[] GetRecentDirectories()
        {
            string[] recent = ServiceLocator.IsConfigured && ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>()
                ? Service<IProjectService>.Get().GetRecentProjectDirectories()
                : new string[0];
            return recent.Where(d => !string.IsNullOrEmpty(d)).Concat(new[] {DefaultDirectory}).Distinct().ToArray();
        }

        /// <summary>
        /// The name becomes a folder and a file name, so it must be a valid file name.
        /// </summary>
        public static bool ValidateProjectNameAsFileName(string projectName, out string reason)
        {
            return PathValidator.IsFilenameValid(projectName, out reason);
        }

        /// <summary>
        /// False when the project's folder already holds a project file of any of the applications.
        /// </summary>
        public static bool ValidateProjectLocation(string projectFilename)
        {
            string directory = Path.GetDirectoryName(projectFilename);
            return !Directory.Exists(directory) || !Directory.GetFiles(directory, "*.Heu*").Any();
        }
    }
}
