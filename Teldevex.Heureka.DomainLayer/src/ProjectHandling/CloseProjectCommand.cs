/*
 * Closes the active project after the unsaved-changes question; Cancel there, or a closing
 * handler of the project service, keeps it open.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public class CloseProjectCommand : CommandBase
    {
        private readonly Project _project;

        public CloseProjectCommand(Project project)
        {
            _project = project;
        }

        public override void Do()
        {
            IProjectService projectService = Service<IProjectService>.Get();
            if (_project == null || !ReferenceEquals(projectService.ActiveProject, _project))
                return;
            if (!ProjectChecker.CheckForUnsavedChanges())
                return;
            projectService.ActiveProject = null;
        }

        public override string GetDescription() => "Close project";
    }
}
