/*
 * The application's project service: it owns the active project, creates and loads projects and
 * lists the recent ones. A new project is announced through ProjectCreated before anyone gets it,
 * so the other services can add their items (analysis area, result configuration ...). Switching
 * the active project first asks ActiveProjectClosing, which may cancel, then disposes the old
 * project, which releases its file. The recent list is SerializeManager's history of saved and
 * loaded project files.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    [Service]
    public class ProjectService : ServiceBase, IProjectService
    {
        private IProject _activeProject;

        public event EventHandler ActiveProjectChanged;

        public event CancelEventHandler ActiveProjectClosing;

        public event EventHandler<ProjectEventArgs> ProjectCreated;

        public event EventHandler<ProjectEventArgs> ProjectSaved;

        public event EventHandler RecentProjectsChanged;

        /// <summary>
        /// Projects are kept in the "Projects" folder of the common directory.
        /// </summary>
        public override string Name => "Projects";

        public override bool HasDefaultPath() => true;

        public override void Activate()
        {
            base.Activate();
            SerializeManager<Project>.HistoryChanged += history_Changed;
        }

        public override void Deactivate()
        {
            SerializeManager<Project>.HistoryChanged -= history_Changed;
            base.Deactivate();
        }

        private void history_Changed(object sender, EventArgs e)
        {
            RecentProjectsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Setting another project (or null) is cancelled when an ActiveProjectClosing handler sets
        /// Cancel; otherwise the old project is disposed and ActiveProjectChanged is raised.
        /// </summary>
        public IProject ActiveProject
        {
            get { return _activeProject; }
            set
            {
                if (ReferenceEquals(value, _activeProject))
                    return;
                if (_activeProject != null)
                {
                    var closing = new CancelEventArgs();
                    ActiveProjectClosing?.Invoke(this, closing);
                    if (closing.Cancel)
                        return;
                    _activeProject.Dispose();
                }
                _activeProject = value;
                ActiveProjectChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IProject LoadProject(string filename)
        {
            return LoadProject(filename, false);
        }

        public IProject LoadProject(string filename, bool silent)
        {
            return LoadProject(filename, silent, false, null, true);
        }

        /// <summary>
        /// Loads the project and makes it the active one.
        /// </summary>
        public IProject LoadProject(string filename, bool silent, bool onlyRead, IProgressReporter progressReporter, bool initialize)
        {
            Project project = Project.LoadProject(filename, silent, onlyRead, progressReporter);
            if (initialize)
                project.Initialize();
            ActiveProject = project;
            return project;
        }

        /// <summary>
        /// A project without a file; it gets one when it is saved as.
        /// </summary>
        public IProject NewProject()
        {
            return created(new Project(null));
        }

        /// <summary>
        /// A project in the given file; its folder is created.
        /// </summary>
        public IProject NewProject(string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            return created(new Project(filename));
        }

        private IProject created(Project project)
        {
            ProjectCreated?.Invoke(this, new ProjectEventArgs(project));
            return project;
        }

        public string[] GetRecentProjects()
        {
            return SerializeManager<Project>.GetHistory();
        }

        /// <summary>
        /// The folders that hold the recent projects' own folders, most recent first.
        /// </summary>
        public string[] GetRecentProjectDirectories()
        {
            return GetRecentProjects().Select(f => Path.GetDirectoryName(Path.GetDirectoryName(f))).Distinct().ToArray();
        }

        public void ProjectWasSaved(IProject project)
        {
            ProjectSaved?.Invoke(this, new ProjectEventArgs(project));
        }
    }
}
