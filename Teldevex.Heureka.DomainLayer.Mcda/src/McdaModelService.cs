/*
 * Adds an McdaModel to each non-null project reported by the project service's ProjectCreated
 * event once Activate has subscribed, and Deactivate removes that subscription using the service
 * reference Activate stored.
 */
using System;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;


namespace Teldevex.Heureka.DomainLayer.Mcda
{
	[ServiceAttribute]
	class McdaModelService : IMcdaModelService, IService
	{
		IProjectService _projectService;

		/// <summary>
		/// Events carrying no project are ignored, so no model is created for them.
		/// </summary>
		void projectCreated(object sender, ProjectEventArgs e)
		{
			if (e.Project != null)
				e.Project.AddItem(new McdaModel(e.Project));
		}

		#region IService Members

		public void Activate()
		{
			_projectService = Service<IProjectService>.Get();
			// If no project service is available, nothing is subscribed and Deactivate does
			// nothing.
			if (_projectService != null)
				_projectService.ProjectCreated += new EventHandler<ProjectEventArgs>(projectCreated);
		}

		public void Deactivate()
		{
			// A fresh delegate still detaches the earlier one, because delegate equality compares
			// target and method.
			if (_projectService != null)
				_projectService.ProjectCreated -= new EventHandler<ProjectEventArgs>(projectCreated);
		}

		#endregion
		#region Services

		public bool HasDefaultPath()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string DefaultPath
		{
			get
			{
				throw new Exception("The method or operation is not implemented.");
			}
			set
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}

		#endregion
		#region IKeyedElement Members

		public string Name
		{
			get
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}

		#endregion
	}
}
