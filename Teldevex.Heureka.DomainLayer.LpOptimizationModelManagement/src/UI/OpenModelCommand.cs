/*
 * Loads a model file into the project in place of the current model. With no file name given, Do
 * shows an open-file dialog whose start folder is chosen from the active model's location. It then
 * loads the file into a new project model, adds that model and only afterwards removes the old
 * one. On an exception the error is shown, and if the flag recording removal of the old model is
 * set, the project's models are replaced by the old one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Command for opening model.
    /// </summary>
    public class OpenModelCommand : CommandBase
    {
        private Teldevex.Heureka.BaseLayer.Projects.IProject _project;
        /// <summary>
        /// Null means Do asks the user for a file; the chosen name is then kept here, so a later Do
        /// on the same command opens that file without asking.
        /// </summary>
        private string _filename = null;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="project">Project associated with the model.</param>
        public OpenModelCommand(Teldevex.Heureka.BaseLayer.Projects.IProject project)
        {
            if (project == null)
                throw new ArgumentNullException("project");
            this._project = project;
        }

        /// <summary>
        /// Constructor for open models without showing a file opener dialoge to the user.
        /// </summary>
        /// <param name="project">Project associated with the model.</param>
        /// <param name="filename">Model file to open.</param>
        public OpenModelCommand(Teldevex.Heureka.BaseLayer.Projects.IProject project, string filename)
            : this(project)
        {
            this._filename = filename;
        }

        /// <summary>
        /// Execute command.
        /// </summary>
        public override void Do()
        {			

			// Captured before anything changes, so it can be removed after a successful load or
			// restored after a failure.
			ProjectModel toRemove= (ProjectModel) this._project.GetItem(typeof(ProjectModel));
            // Set only after the old model has been removed; the catch block restores the old
            // model only when this is true.
            bool fail = false;
            try
            {

                var modelMGRserv = (Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelManager)Service<Teldevex.Heureka.DomainLayer.ResultHandling.IOptimizationService>.Get();
                if (modelMGRserv.CancelCloseOfCurrentModel())
                {
                        return;
                }
                  
                ProjectModel item;

                if (this._filename==null)
                {
                    OpenFileDialog ofd = new OpenFileDialog();
                    // Falls back to the default path when the loop below finds no matching folder.
                    ofd.InitialDirectory =  modelMGRserv.DefaultPath;
					if (modelMGRserv.ActiveModel != null)
					{
						string dirName = Path.GetDirectoryName(modelMGRserv.ActiveModel.FileName);
						// Walks up from the active model's folder and takes the first folder that
						// equals the default path or the project's ProjectModels folder. Example:
						// a model in a folder A inside ProjectModels first gives A, which matches
						// neither, then its parent ProjectModels, which is taken. The comparison
						// is ordinal and case-sensitive.
						while(dirName != null)
						{
							if(string.Equals(dirName, modelMGRserv.DefaultPath))
							{
								ofd.InitialDirectory = dirName;
								break;
							}
							else if(string.Equals(dirName, Path.Combine(((Project)_project).Directory, "ProjectModels")))
							{
								ofd.InitialDirectory = dirName;
								break;
							}
							DirectoryInfo parent = Directory.GetParent(dirName);
							// Reaching the root ends the loop with a null name.
							dirName = parent != null ? parent.ToString() : null;
						}
					}
                    ofd.Filter = String.Format("Optimization model|*.{0}",Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelManager.ModelExtension);
                    // Cancelling the dialog leaves the project unchanged.
                    if (ofd.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    _filename = ofd.FileName;
                }
                item = new ProjectModel(_project);
                // The model is loaded before the project is touched, so a failing load leaves the
                // old model in place.
                item.LoadModel(_filename);
                _project.AddItem(item);

                // Remove possibly old model
                if (toRemove != null)
                {
                    _project.RemoveItem(toRemove);
                    fail = true;
                }
            }
            catch (Exception e)
            {
                if (toRemove != null && fail)
                {
                    // If we have removed the project model and failed to load a new one => restore to old.
                    foreach (IProjectItem ip in _project.GetItems(typeof(ProjectModel)))
                    {
                        _project.RemoveItem(ip);
                    }
                    _project.AddItem(toRemove);
                }
                ErrorDialog neb = new ErrorDialog(e, true);
                neb.ShowDialog();
            }
        }
    }
}
