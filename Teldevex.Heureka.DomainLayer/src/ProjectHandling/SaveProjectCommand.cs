/*
 * Saves a project to its file and tells the project service. A project without a file, or one
 * opened read-only, is saved as a new project instead. A failure is shown in an ErrorDialog.
 */
using System;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public class SaveProjectCommand : CommandBase
    {
        private readonly Project _project;

        public SaveProjectCommand(Project project)
        {
            _project = project;
        }

        /// <summary>
        /// Whether the last Do wrote the project.
        /// </summary>
        public bool Saved { get; private set; }

        public override void Do()
        {
            Saved = false;
            if (_project == null)
                return;
            if (_project.FileName == null || _project.ReadOnly)
            {
                var saveAs = new SaveProjectAsCommand(_project, false);
                saveAs.Do();
                Saved = saveAs.Saved;
                return;
            }
            try
            {
                _project.Save();
                Saved = true;
                Service<IProjectService>.Get().ProjectWasSaved(_project);
            }
            catch (Exception e)
            {
                new ErrorDialog(e, true).ShowDialog();
            }
        }

        public override string GetDescription() => "Save project";
    }
}
