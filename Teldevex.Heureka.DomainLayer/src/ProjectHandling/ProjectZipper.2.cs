/*
 * Packs a project into a zip archive at a destination path and runs as a long background operation
 * that reports two status steps. ZipProject first copies files the project references from other
 * locations into the project's own directory. It then zips that directory, except paths containing
 * \ModelsTemp. Finally it deletes the copies it created in a finally block, so they are removed
 * even when zipping throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public class ProjectZipper : Zipper, ILongRunningOperation, IBackgroundOperation
    {
        private Project _project;
        private string _destination;

        /// <summary>
        /// The project and destination are stored for the parameterless ZipProject, which DoWork
        /// calls.
        /// </summary>
        public ProjectZipper(Project proj, string destination)
        {
            _project = proj;
            _destination = destination;
        }

        public void ZipProject()
        {
            ZipProject(_project, _destination);
        }

        public void ZipProject(Project p, string destination)
        {
            OnStatusChanged("Preparing files", 1);
            // The directory comes from the project given as parameter.
            string projectDirectory = Path.GetDirectoryName(p.FileName);
            // Holds the copied project model file; it stays null when no copy was made, so the
            // finally block knows whether to delete it.
            string tmpFile = null;

            // we always change where the files are beeing saved as this project seams to work independent from
            // other instances of the "same" project from external applications.
            List<string> tmpFiles = new List<string>();
            try
            {
                // The project model type is found by name through reflection, and its Filename
                // property is read the same way; if the type, an item or the property is missing,
                // this step is skipped.
                Type pmType =
                    p.GetProjectItemTypes().FirstOrDefault( t => t.Name.Contains( "ProjectModel" ) );

                if(pmType != null)
                {
                   var items = p.GetItems(pmType);
                    if(items.Length > 0)
                    {
                        var projectItem = items[0];
                        var fnProp = pmType.GetProperty("Filename");
                        if(fnProp !=null)
                        {
                            var fn = (string)fnProp.GetValue(projectItem, null);
                            var baseFileName = Path.GetFileName(fn);
                            if(projectDirectory != null  &&  baseFileName != null)
                            {
                                tmpFile = Path.Combine(projectDirectory, baseFileName);
                                // The model file is copied beside the project only when it lives
                                // elsewhere; when it is already there, tmpFile is reset so the
                                // original is not deleted afterwards.
                                if(fn != tmpFile)
                                {
                                    try
                                    {
                                        File.Copy(fn, tmpFile, true);
                                    }
                                    catch(IOException)
                                    {
                                        // maybe there is another instance of the current project open (mainting previously selected stands)
                                        // so just ignore it.
                                    }
                                }
                                else
                                {
                                    tmpFile = null;
                                }
                            }
                        }
                    }
                }
                
                foreach (ICommonProjectItem item in
                    p.GetItems().OfType<ICommonProjectItem>().Where(i => !string.IsNullOrEmpty(i.SerializationPath) )
                    )
                {
                    if (File.Exists(item.SerializationPath))
                    {
                        // The target keeps the folder that GetItemFileName gives for the item but
                        // uses the source file's own name.
                        string dest = Project.GetItemFileName(projectDirectory, item, true, false);
                        dest = Path.Combine(Path.GetDirectoryName(dest), Path.GetFileName(item.SerializationPath));

                        // files copied to a place where none existed before are removed again afterwards
                        if (Path.GetFullPath(item.SerializationPath) != Path.GetFullPath(dest))
                        {
                            // Only files new to the directory are recorded, so a file that already
                            // existed is overwritten by the copy but not deleted later.
                            if (!File.Exists(dest))
                            {
                                tmpFiles.Add(dest);
                            }
                            File.Copy(item.SerializationPath, dest, true);
                        }
                    }
                }

                var causeProgressChangedArgs = new CancelEventArgs();

                // Together with the first status call this makes up the two steps reported by
                // NumberOfBigSteps.
                OnStatusChanged("Zipping", 1);

                if (!causeProgressChangedArgs.Cancel)
                {
                    // Exclude models that have been cut out since they already exist in the Models-directory higher up in the picture.
                    ZipDirectory(projectDirectory, destination,
                                 f => (!f.Contains(@"\ModelsTemp")), true);
                }
            }
            finally
            {
                // Cleanup runs whether or not zipping succeeded.
                if (tmpFile != null && File.Exists(tmpFile))
                {
                    File.Delete(tmpFile);
                }

                foreach (string file in tmpFiles)
                {
                    File.Delete(file);
                }
            }
        }

        public event CancelEventHandler ProgressChanged;

        public event CancelEventHandler WorkChanged;

        public void DoWork()
        {
            ZipProject();
        }

        private void OnStatusChanged(string status, int steps)
        {
            // The event is raised only when a handler is attached.
            if (StatusChanged != null)
            {
                StatusChanged(this, new StatusEventArgs(status, steps));
            }
        }

        public int NumberOfBigSteps
        {
            get { return 2; }
        }

        public event EventHandler<StatusEventArgs> StatusChanged;
    }
}
