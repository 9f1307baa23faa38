/*
 * Replaces the project's model with a new, empty one. Do asks the optimization service, taken as a
 * ModelManager, whether closing the current model is cancelled, then removes any existing project
 * model and adds a fresh one. Any exception is shown in an error dialog.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
	/// <summary>
	/// Command for creating a new model.
	/// </summary>
	public class NewModelCommand : CommandBase
	{	
		private Teldevex.Heureka.BaseLayer.Projects.IProject _project;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="project">Project for adding the model</param>
		public NewModelCommand(Teldevex.Heureka.BaseLayer.Projects.IProject project)
		{
			// A project is required because Do reads and changes its items.
			if (project == null)
				throw new ArgumentNullException("project");

			this._project = project;		
		}

		/// <summary>
		/// Execute command
		/// </summary>
		public override void Do()
		{	
			try 
			{			
                // The registered optimization service is cast to ModelManager; any other
                // implementation throws here and ends in the error dialog.
                var modelMGRserv = (Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelManager)Service<Teldevex.Heureka.DomainLayer.ResultHandling.IOptimizationService>.Get();

                // True means closing was cancelled, so the project is left unchanged.
                if ( modelMGRserv.CancelCloseOfCurrentModel() )
                {
                        return;
                }
			
				// remove possibly running model
				ProjectModel toremove = (ProjectModel)this._project.GetItem(typeof(ProjectModel));
				if (toremove != null)
				{
					// The old entry is removed before the new one is added, so the new model takes
					// its place.
					this._project.RemoveItem(toremove);
				}

				ProjectModel item = new ProjectModel(this._project,new Model(false));
				this._project.AddItem(item);
			}
			catch (Exception err) 
			{
				ErrorDialog neb=new ErrorDialog(err,true);
				neb.ShowDialog();
			}			
		}	
	}
}
