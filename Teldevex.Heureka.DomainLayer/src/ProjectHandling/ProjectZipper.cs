using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    /// <summary>
    /// Class used to zip project
    /// </summary>
    public class ProjectZipper : Zipper, ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// Occurs if progress changed
        /// </summary>
        public event CancelEventHandler ProgressChanged;
        /// <summary>
        /// Occurs if work changed
        /// </summary>
        public event CancelEventHandler WorkChanged;
        #region Private fields
        private Project _project;
        private string _destination;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructs a new instance of the <see cref="ProjectZipper"/> class
        /// </summary>
        /// <param name="proj"></param>
        /// <param name="destination"></param>
        public ProjectZipper(Project proj, string destination)
        {
            _project = proj;
            _destination = destination;
        }
        #endregion
        /// <summary>
        /// Zips heureka project
        /// </summary>
        public void ZipProject()
        {
            ZipProject(_project, _destination);
        }

        /// <summary>
        /// Zips heureka project
        /// </summary>
        /// <param name="p">Project to be zipped</param>
        /// <param name="destination">Destination</param>
        public void ZipProject(Project p, string destination)
        {
            OnStatusChanged(Resources.ProjectZipper_ZipProject_Preparing_files, 1);
            var path = Path.GetDirectoryName(p.FileName);
            string newProjectModelFile = null;
            // make sure all project item paths are correct
            var itemsToBeCopied = new List<string>();
            try
            {
                // Handle where ProjectModel object's internal path is out of sync with actual file name
                // and it's not linked from the GUI
                var projectModel = p.GetProjectItemTypes().FirstOrDefault(t => t.Name.Contains("ProjectModel"));
                if (projectModel != null)
                {
                    var projectModelItem = p.GetItems(projectModel).FirstOrDefault();
                    if (projectModelItem != null)
                    {
                        var relativePathProp = projectModel.GetProperty("Filename");
                        if (relativePathProp != null)
                        {
                            var fileName = (string)relativePathProp.GetValue(projectModelItem, null);
                            var pFileName = Path.GetFileName(fileName);
                            if (path != null && pFileName != null)
                            {
                                newProjectModelFile = Path.Combine(path, pFileName);
                                if (Path.GetFullPath(fileName) != Path.GetFullPath(newProjectModelFile))
                                {
                                    try
                                    {
                                        File.Copy(fileName, newProjectModelFile, true);
                                    }
                                    catch (IOException)
                                    {
                                    }
                                }
                                else
                                    newProjectModelFile = null;
                            }
                        }
                    }
                }

                foreach (var item in p.GetItems().OfType<ICommonProjectItem>().Where(i => !string.IsNullOrEmpty(i.SerializationPath)))
                {
                    if (File.Exists(item.SerializationPath))
                    {
                        string st = Project.GetItemFileName(path, item, true, false);
                        st = Path.Combine(Path.GetDirectoryName(st), Path.GetFileName(item.SerializationPath));
                        if (Path.GetFullPath(item.SerializationPath) != Path.GetFullPath(st))
                        {
                            if (!File.Exists(st))
                                itemsToBeCopied.Add(st);
                            File.Copy(item.SerializationPath, st, true);
                        }
                    }
                }

                var e = new CancelEventArgs();
                // raise StatusChanged-event
                OnStatusChanged(Resources.ProjectZipper_ZipProject_zipping, 1);
                //If this is a background worker and the user cancelled before we got here, don't execute.
                if (!e.Cancel)
                    ZipDirectory(path, destination, f => !f.Contains(@"\ModelsTemp"), true);
            }
            finally
            {
                if (newProjectModelFile != null && File.Exists(newProjectModelFile))
                    File.Delete(newProjectModelFile);
                foreach (var f in itemsToBeCopied)
                    File.Delete(f);
            }
        }

        /// <summary>
        /// Executes the work
        /// </summary>
        public void DoWork()
        {
            ZipProject();
        }
        #region private methods

        private void OnStatusChanged(string status, int steps)
        {
            if (StatusChanged != null)
                StatusChanged(this, new StatusEventArgs(status, steps));
        }
        #endregion
        /// <summary>
        /// Gets number of big steps
        /// </summary>
        public int NumberOfBigSteps
        {
            get { return 2; }
        }
        /// <summary>
        /// Occurs if status changed
        /// </summary>
        public event EventHandler<StatusEventArgs> StatusChanged;
    }
}
