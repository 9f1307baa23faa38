namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
	/// <summary>
	/// Delegate matching IProjectControl.SetProject, so the method can be passed as a callback.
	/// </summary>
	public delegate void SetProject(Project project);
	public interface IProjectControl
	{
		void SetProject(Project project);
	}

	/// <summary>
	/// The start page's view of the active project: its name, file, when it was last saved and
	/// the items it holds.
	/// </summary>
	public class ProjectControl : System.Windows.Forms.UserControl, IProjectControl
	{
		private readonly System.Windows.Forms.Label _nameLabel;
		private readonly System.Windows.Forms.Label _detailsLabel;
		private Teldevex.Heureka.BaseLayer.Projects.IProject _project;

		public ProjectControl()
		{
			_nameLabel = new System.Windows.Forms.Label { Dock = System.Windows.Forms.DockStyle.Top, AutoSize = true, Padding = new System.Windows.Forms.Padding(5),
				Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold) };
			_detailsLabel = new System.Windows.Forms.Label { Dock = System.Windows.Forms.DockStyle.Fill, Padding = new System.Windows.Forms.Padding(5) };
			Controls.Add(_detailsLabel);
			Controls.Add(_nameLabel);
		}

		/// <summary>
		/// Shows validation errors of the page that hosts the control; may be null.
		/// </summary>
		public System.Windows.Forms.ErrorProvider ErrorProvider { get; set; }

		public void SetProject(Project project)
		{
			SetProject((Teldevex.Heureka.BaseLayer.Projects.IProject)project);
		}

		/// <summary>
		/// Shows the project and follows its changes until another project is set.
		/// </summary>
		public void SetProject(Teldevex.Heureka.BaseLayer.Projects.IProject project)
		{
			if (_project != null)
				_project.PropertyChanged -= project_PropertyChanged;
			_project = project;
			if (_project != null)
				_project.PropertyChanged += project_PropertyChanged;
			showProject();
		}

		private void project_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (InvokeRequired)
				BeginInvoke(new System.Action(showProject));
			else
				showProject();
		}

		private void showProject()
		{
			_nameLabel.Text = _project?.Name ?? string.Empty;
			if (_project == null)
			{
				_detailsLabel.Text = string.Empty;
				return;
			}
			var text = new System.Text.StringBuilder();
			text.AppendLine(_project.FileName).AppendLine(string.Format("{0} {1:G}{2}", Properties.Resources.LastEdited, _project.LastModified, _project.ReadOnly ? " (Read Only)" : "")).AppendLine();
			foreach (System.Type type in _project.GetProjectItemTypes())
			{
				var description = (System.ComponentModel.DescriptionAttribute)System.Attribute.GetCustomAttribute(type, typeof(System.ComponentModel.DescriptionAttribute));
				foreach (var item in _project.GetItems(type))
					text.AppendLine((description?.Description ?? type.Name) + ": " + item.Name);
			}
			_detailsLabel.Text = text.ToString();
		}
	}
}
