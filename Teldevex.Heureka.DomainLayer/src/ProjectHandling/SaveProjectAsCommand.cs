/*
 * Saves a project under a new name: the user picks a folder and a name, and the project goes to
 * <folder>/<name>/<name> with the project extension, which must be a valid name in a folder without another project.
 * changeGuid gives the copy a project Guid of its own. The project keeps the new file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public class SaveProjectAsCommand : CommandBase
    {
        private readonly Project _project;
        private readonly bool _changeGuid;

        public SaveProjectAsCommand(Project project, bool changeGuid)
        {
            _project = project;
            _changeGuid = changeGuid;
        }

        public bool Saved { get; private set; }

        public override void Do()
        {
            Saved = false;
            if (_project == null)
                return;
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = ProjectFileManager.ProjectFileFilter;
                dialog.InitialDirectory = ProjectFileManager.GetRecentDirectories()[0];
                dialog.FileName = _project.Name;
                dialog.OverwritePrompt = false;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                SaveAs(Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName));
            }
        }

        /// <summary>
        /// Saves into the project folder of the name in the directory, after the name and location
        /// checks; a refused name or location is shown and nothing is written.
        /// </summary>
        public void SaveAs(string directory, string name)
        {
            string reason;
            if (!ProjectFileManager.ValidateProjectNameAsFileName(name, out reason))
            {
                MessageBox.Show("Projectname is not valid.\r\nReason: " + reason, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string fileName = ProjectFileManager.BuildProjectFilename(directory, name);
            if (!ProjectFileManager.ValidateProjectLocation(fileName))
            {
                MessageBox.Show("The project cannot be saved since another project already exists in the folder " + Path.GetDirectoryName(fileName),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            try
            {
                _project.SaveAs(fileName, _changeGuid);
                Saved = true;
                Service<IProjectService>.Get().ProjectWasSaved(_project);
            }
            catch (Exception e)
            {
                new ErrorDialog(e, true).ShowDialog();
            }
        }

        public override string GetDescription() => "Save project as";
    }
}
