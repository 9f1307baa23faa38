/*
 * Declares the service that owns the active project and opens or creates projects. It signals
 * activation, closing, creation and saving, and keeps lists of recently used files and folders.
 */
using System;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;

namespace Teldevex.Heureka.BaseLayer.Projects
{
    public interface IProjectService : IService
    {
        IProject ActiveProject { get; set; }
        event EventHandler ActiveProjectChanged;
        /// <summary>
        /// ActiveProjectClosing carries CancelEventArgs, so handlers can set Cancel.
        /// </summary>
        event CancelEventHandler ActiveProjectClosing;
        IProject LoadProject(string filename);
        IProject LoadProject(string filename, bool silent);
        /// <summary>
        /// The fullest overload adds read-only opening, a progress reporter and whether to
        /// initialize the project.
        /// </summary>
        IProject LoadProject(string filename, bool silent, bool onlyRead, IProgressReporter progressReporter, bool initialize);
        IProject NewProject();
        IProject NewProject(string filename);

        event EventHandler<ProjectEventArgs> ProjectCreated;
        event EventHandler<ProjectEventArgs> ProjectSaved;
        string[] GetRecentProjects();
        event EventHandler RecentProjectsChanged;
        string[] GetRecentProjectDirectories();
        void ProjectWasSaved(IProject project);
    }
}
