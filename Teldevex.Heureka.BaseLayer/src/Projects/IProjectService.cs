/*
 * Application service that owns the active project, creates and loads projects, and keeps lists of
 * recent projects and directories. ActiveProjectClosing is cancelable, so its handlers get a
 * Cancel flag they can set.
 */
using System;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.BaseLayer.Projects
{
    public interface IProjectService : IService
    {
        IProject ActiveProject { get; set; }

        event EventHandler ActiveProjectChanged;

        event System.ComponentModel.CancelEventHandler ActiveProjectClosing;

        event EventHandler<ProjectEventArgs> ProjectCreated;

        event EventHandler<ProjectEventArgs> ProjectSaved;

        IProject LoadProject(string filename);

        IProject LoadProject(string filename, bool silent);

        /// <summary>
        /// The fullest overload adds read-only loading, a progress reporter and a flag that says
        /// whether to initialize the project.
        /// </summary>
        IProject LoadProject(string filename, bool silent, bool onlyRead, UICommands.IProgressReporter progressReporter, bool initialize);

        IProject NewProject();

        IProject NewProject(string filename);

        string[] GetRecentProjects();

        event EventHandler RecentProjectsChanged;

        string[] GetRecentProjectDirectories();

        void ProjectWasSaved(IProject project);
    }
}
