/*
 * Imports a zipped project into the default project directory and returns the path of its project
 * file, or null. The folder name comes from the first top-level ".heu" entry in the archive and
 * gets a "_1", "_2" suffix until it is unused. After unzipping, top-level "*.Hops" files are moved
 * to the shared Optimization Models directory. The project file's extension then decides which
 * application the project belongs to. The folder is deleted when that application is unknown or
 * differs from the running application, and a warning is shown in either case.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public static class ProjectImporter
    {
        /// <summary>
        /// Unknown stands for a project file extension, or an executable name, that none of the
        /// checks recognise.
        /// </summary>
        private enum Application
        {
            Unknown,
            PlanWise,
            RegWise,
            StandWise,
            PlanEval,
        }

        /// <summary>
        /// Imports the project from the file given and returns the filename of the .heu project file
        /// contained in the new project folder that was created during the process.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string ImportProject(string filename)
        {
            // The folder name is worked out before unzipping, because the archive is extracted
            // straight into that new folder.
            string importedProjectName = generateImportedProjectFolderName(filename);
            string importedProjectPath = Path.Combine(getProjectPath(), importedProjectName);
            unzipProject(filename, importedProjectPath);

            // Optimization models are moved before the application check, so they stay moved even
            // when the imported folder is later deleted.
            moveAnyOptimizationModels(importedProjectPath, getOptimizationModelPath());

            Application projectApp;
            string projectFilename = getProjectFile(importedProjectPath, out projectApp);
            Application currentApp = getCurrentApplication();

            // An unknown project application covers both a missing project file and an
            // unrecognised extension, and both cases delete the folder and end in the "not found"
            // message below.
            if (projectApp == Application.Unknown)
            {
                removeProject(importedProjectPath);
                projectFilename = null;
            }
            else
            {
                // When the running executable's name matches no application, projects of any kind
                // are accepted.
                if (currentApp != Application.Unknown && currentApp != projectApp)
                {
                    MessageBox.Show(
                        string.Format(Resources.ProjectImporter_WrongApplicationText, projectApp),
                        Resources.ProjectImporter_WrongApplicationTitle, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    removeProject(importedProjectPath);
                    return null;
                }
            }

            if (projectFilename == null)
            {
                MessageBox.Show(
                    Resources.ProjectImporter_Project_not_found_text,
                    Resources.ProjectImporter_Project_not_found_header, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return projectFilename;
        }

        private static string generateImportedProjectFolderName(string filename)
        {
            Unzipper unz = new Unzipper();
            string[] files = unz.GetFileNames(filename);
            string importedProjectName = null;
            foreach (string file in files)
            {
                // Skips entries whose names do not contain ".heu" in any letter case, and entries
                // inside subfolders (any '/'). For example, "Forest.HeuLTP" gives "Forest", and
                // "data/x.heu" is skipped.
                if (file.IndexOf(".heu", StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                if (file.IndexOf('/') != -1)
                    continue;
                importedProjectName = Path.GetFileNameWithoutExtension(file);
                break;
            }

            if (importedProjectName == null)
            {
                importedProjectName = Path.GetFileNameWithoutExtension(filename) ?? "ImportedProject";
            }
            // If "Forest" already exists in the project directory, the tries go "Forest_1", then
            // "Forest_2", until a name is free.
            int count = 1;
            string projectPath = getProjectPath();
            string trialImportedProjectName = importedProjectName;
            while (Directory.Exists(Path.Combine(projectPath, trialImportedProjectName)))
            {
                trialImportedProjectName = String.Format("{0}_{1}", importedProjectName, count++);
            }
            return trialImportedProjectName;
        }

        private static void unzipProject(string filename, string importedProjectPath)
        {
            Unzipper unz = new Unzipper();
            unz.Unzip(filename, importedProjectPath, true);
        }

        private static string getOptimizationModelPath()
        {
            return AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory(@"Optimization Models");
        }

        private static string getProjectPath()
        {
            return ProjectFileManager.DefaultDirectory;
        }

        private static void moveAnyOptimizationModels(string directory, string destination)
        {
            // Only files at the top level of the extracted folder are searched.
            string[] optimizationModels = Directory.GetFiles(directory, "*.Hops");
            foreach (var optimizationModel in optimizationModels)
            {
                try
                {
                    string filename = Path.GetFileName(optimizationModel);
                    if (filename != null)
                        File.Move(optimizationModel, Path.Combine(destination, filename));
                }
                catch (IOException)
                {
                }
            }
        }

        private static string getProjectFile(string importedProjectPath, out Application app)
        {
            // Only the first match is used, and Directory.GetFiles does not guarantee any order.
            // An unrecognised extension still returns the file name, but with app left as Unknown.
            string[] projectfilename = Directory.GetFiles(importedProjectPath, "*.Heu*");
            app = Application.Unknown;

            if (projectfilename.Length > 0)
            {
                string extension = Path.GetExtension(projectfilename[0]);
                if (extension != null)
                {
                    if (extension.Equals(".HeuReg", StringComparison.InvariantCultureIgnoreCase))
                    {
                        app = Application.RegWise;
                    }
                    else if (extension.Equals(".HeuLTP", StringComparison.InvariantCultureIgnoreCase))
                    {
                        app = Application.PlanWise;
                    }
                    else if (extension.Equals(".HeuStw", StringComparison.InvariantCultureIgnoreCase))
                    {
                        app = Application.StandWise;
                    }
                    else if (extension.Equals(".HeuMcda", StringComparison.InvariantCultureIgnoreCase))
                    {
                        app = Application.PlanEval;
                    }
                }

                return projectfilename[0];
            }
            return null;
        }

        private static void removeProject(string path)
        {
            Directory.Delete(path, true);
        }

        private static Application getCurrentApplication()
        {
            // The lower-cased name of the executable is matched by substring, in the order
            // RegWise, PlanWise, StandWise, PlanEval, and the first match wins.
            string appName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName).ToLower();
            if (appName.Contains("regwise"))
                return Application.RegWise;
            if (appName.Contains("planwise"))
                return Application.PlanWise;
            if (appName.Contains("standwise"))
                return Application.StandWise;
            if (appName.Contains("planeval"))
                return Application.PlanEval;
            return Application.Unknown;
        }
    }
}
