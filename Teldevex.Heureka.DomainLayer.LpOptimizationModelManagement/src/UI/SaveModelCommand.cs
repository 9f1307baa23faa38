using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Offer users the opportunity to save the model on the current project,
    /// either in a new filename or in the existing filename.
    /// </summary>
    public class SaveModelCommand : CommandBase
    {
        private IProject _project;
        private ProjectModel _projectModel;
        private bool _saveAs;
        private bool _failed;
        private bool _cancelled;

        /// <summary>Create a new SaveModel command for the specified project and project model</summary>
        /// <param name="project">The project owning the optimization model</param>
        /// <param name="projectModel">The model that needs saving</param>
        /// <param name="saveAs">True than the user is asked for a file name before saving</param>
        public SaveModelCommand(IProject project, ProjectModel projectModel, bool saveAs)
        {
            if (project == null)
                throw new ArgumentNullException("project");
            if (projectModel == null)
                throw new ArgumentNullException("projectModel");

            _project = project;
            _projectModel = projectModel;
            _saveAs = saveAs;
            _failed = false;
            _cancelled = false;
        }

        /// <summary>True if the save model operation failed</summary>
        public bool Failed { get { return _failed; } }
        
        /// <summary>True if the save operation has been cancelled</summary>
        public bool Cancelled { get { return _cancelled; } }

        /// <summary>
        /// Save the model and synchronize with project model properties
        /// </summary>
        public override void Do()
        {
            // The loop repeats until a save succeeds or the user cancels the file dialog. After
            // any failure the next pass always asks for a file name, so the user can pick another
            // location instead of retrying the same file.
            do
            {
                try
                {
                    if (!_saveAs)
                    {
                        _projectModel.Model.Save();
                    }
                    else
                    {
                        ModelManager m = (ModelManager) Service<IOptimizationService>.Get();
                        using (SaveFileDialog dlg = new SaveFileDialog())
                        {
                            dlg.DefaultExt = ModelManager.ModelExtension;
                            // _projectModel is never null here because the constructor rejects null,
                            // so the directory always comes from the current filename.
                            dlg.InitialDirectory = _projectModel != null ? System.IO.Path.GetDirectoryName(_projectModel.Filename) : m.DefaultPath;
                            dlg.Filter = String.Format("Optimization model|*.{0}", ModelManager.ModelExtension);
                            if (dlg.ShowDialog() == DialogResult.OK)
                            {
                                _projectModel.Model.Save(dlg.FileName);
                                // The filename is updated only after Save returns, so a failed save
                                // leaves the project model pointing at its previous file.
                                _projectModel.Filename = dlg.FileName;
                            }
                            else
                            {
                                // Cancelling ends the loop even when an earlier attempt failed, so
                                // Failed can be true together with Cancelled.
                                _cancelled = true;
                            }
                        }
                    }
                    // Reset on every pass that is not cancelled so a success after an earlier
                    // failure reports Failed as false.
                    if (!_cancelled)
                        _failed = false;
                }
                catch (Exception ex)
                {
                    _failed = true;
                    ex.HelpLink = "Optimization model cannot be saved.";
                    new ErrorDialog(ex, /*sendReport:*/ true).ShowDialog();
                    // Forcing save-as here is what lets the loop end: without it a plain Save that
                    // keeps failing would show the error dialog forever.
                    _saveAs = true;
                }
            } while (!_cancelled && _failed);
        }
    }
}
