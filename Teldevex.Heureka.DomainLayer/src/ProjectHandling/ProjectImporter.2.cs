/*
 * Imports a zipped project archive into the default project directory and returns the path of its
 * project file, or null. ImportProject picks a free folder name from the archive contents, unzips
 * into it and moves any .Hops files to the shared optimization model directory. It then classifies
 * the first *.Heu* file by its extension. The folder is deleted again when no recognised project
 * file is found or when the project belongs to a different application than the running one, and
 * in both cases the user sees a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    /// <summary>
    ///     Provides methods to import a project.
    /// </summary>
    public static class ProjectImporter
    {
        /// <summary>
        ///     Decompresses the archived project (i.e., the specified .hpf file), places the files in the project directory, and imports
        ///     the project.
        /// </summary>
        /// <param name="filename">The name of the file that contains the .hpf file.</param>
        /// <returns>The path of the project, including the filename of the project (.heu*).</returns>
        public static string ImportProject(string filename)
        {
            // The folder name must be chosen before unzipping, because it is derived from the
            // archive entries and must not collide with an existing project folder.
            string importedProjectName = generateImportedProjectFolderName(filename);
            string importedProjectPath = Path.Combine(getProjectPath(), importedProjectName);

            unzipProject(filename, importedProjectPath);
            // Runs before the application check, so when the folder is later deleted the models
            // that were moved stay in the shared directory.
            moveAnyOptimizationModels(importedProjectPath, getOptimizationModelPath());

            Application app;
            string project = getProjectFile(importedProjectPath, out app);
            Application currentApp = getCurrentApplication();

            // An unknown application covers both a missing project file and an unrecognised .Heu*
            // extension; the folder is removed and the null project falls through to the not-found
            // message below.
            if (app == Application.Unknown)
            {
                removeProject(importedProjectPath);
                project = null;
            }
            else if (currentApp != Application.Unknown  &&  currentApp != app)
            {
                // A mismatch is reported only when the running executable's name identifies an
                // application; under an unrecognised host any known project is accepted.
                MessageBox.Show(
                    string.Format(Resources.ProjectImporter_WrongApplicationText, app),
                    Resources.ProjectImporter_WrongApplicationTitle, MessageBoxButtons.OK, 
                    MessageBoxIcon.Exclamation
                );
                removeProject(importedProjectPath);

                // Returns early so the not-found message is not shown as well.
                return null;
            }

            if (project == null)
            {
                MessageBox.Show(Resources.ProjectImporter_Project_not_found_text,
                                Resources.ProjectImporter_Project_not_found_header, MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
            }
            return project;
        }

        /// <summary>
        /// Example: with a root entry Forest.HeuReg the base name is Forest; if Forest and Forest_1
        /// already exist in the project directory, the result is Forest_2.
        /// </summary>
        private static string generateImportedProjectFolderName(string filename)
        {
            var unzipper = new Unzipper();
            var zipContent = unzipper.GetFileNames(filename);

            string name = null;
            foreach (var entry in zipContent)
            {
                // Only entries without a '/' are considered, that is files at the archive root;
                // the match is a case-insensitive substring test, so .heu anywhere in the entry
                // name counts.
                if (entry.IndexOf(".heu", System.StringComparison.OrdinalIgnoreCase) >= 0 &&
                    entry.IndexOf('/') == -1)
                {
                    name = Path.GetFileNameWithoutExtension(entry);
                    break;
                }
            }

            // Falls back to the archive's own base name, and to ImportedProject only if that
            // yields null.
            if (name == null) name = Path.GetFileNameWithoutExtension(filename) ?? "ImportedProject";

            int i = 1;
            string path = getProjectPath();

            var importedProjectName = name;
            // The counter is appended to the original name each time, not to the previous
            // candidate, and starts at 1.
            while (Directory.Exists(Path.Combine(path, importedProjectName)))
            {
                importedProjectName = string.Format("{0}_{1}", name, i++);
            }
            return importedProjectName;
        }

        private static void unzipProject(string filename, string importedProjectPath)
        {
            var unzipper = new Unzipper();
            unzipper.Unzip(filename, importedProjectPath, true);
        }

        private static string getOptimizationModelPath()
        {
            var appsettings = AppSettingsManager.Settings<DirectorySettings>();
            return appsettings.GetCommonSubDirectory("Optimization Models");
        }

        private static string getProjectPath()
        {
            return ProjectFileManager.DefaultDirectory;
        }

        /// <summary>
        /// Only the top level of the unzipped folder is searched. A model that cannot be moved, for
        /// example because a file of that name already exists at the destination, is left in the
        /// project folder.
        /// </summary>
        private static void moveAnyOptimizationModels(string directory, string destination)
        {
            foreach (var filepath in Directory.GetFiles(directory, "*.Hops"))
            {
                try
                {
                    var name = Path.GetFileName(filepath);
                    if (name != null) File.Move(filepath, Path.Combine(destination, name));
                }
                catch (IOException)
                {
                    /* Other users might have the same model, so if it already exists, ignore the problem. */
                }
            }
        }

        // Reads the content of the directory for the file with the project extension
        private static string getProjectFile(string importedProjectPath, out Application app)
        {
            // If several project files match, only the first one returned is used.
            string[] projects = Directory.GetFiles(importedProjectPath, "*.Heu*");
            
            app = Application.Unknown;
            if (projects.Length > 0)
            {
                var extension = Path.GetExtension(projects[0]);

                if (extension != null)
                {
                    // The comparison ignores case; an extension matching none of the four leaves
                    // app as Unknown while the path is still returned.
                    if (extension.Equals(".HeuReg", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        app = ProjectImporter.Application.RegWise;
                    }
                    else if (extension.Equals(".HeuLTP", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        app = ProjectImporter.Application.PlanWise;
                    }
                    else if (extension.Equals(".HeuStw", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        app = ProjectImporter.Application.StandWise;
                    }
                    else if (extension.Equals(".HeuMcda", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        app = ProjectImporter.Application.PlanEval;                        
                    }
                }
                return projects[0];
            }
            return null;
        }

        private static void removeProject(string path)
        {
            Directory.Delete(path, true);
        }

        private enum Application
        {
            Unknown,
            PlanWise,
            RegWise,
            StandWise,
            PlanEval
        }

        /// <summary>
        /// The running application is recognised by substrings of the lowercased executable name,
        /// checked in this order, and the first match wins.
        /// </summary>
        private static Application getCurrentApplication()
        {
            var path = AppDomain.CurrentDomain.FriendlyName;
            var appname = Path.GetFileNameWithoutExtension(path).ToLower();
            if (appname.Contains("regwise")) return Application.RegWise;
            if (appname.Contains("planwise")) return Application.PlanWise;
            if (appname.Contains("standwise")) return Application.StandWise;
            if (appname.Contains("planeval")) return Application.PlanEval;
            return Application.Unknown;
        }        
    }
}
