/*
 * Base control for project-bound editors. LoadProject stores the project for subclasses, and
 * editors sort by PreferredOrder and then by type name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Projects;

public class ProjectItemEditor : UserControl, IComparable
{
	private IProject _project;

	protected IProject Project
	{
		get
		{
			return _project;
		}
	}

	public virtual void LoadProject(IProject project)
	{
		_project = project;
	}

	public virtual int PreferredOrder
	{
		get { return int.MaxValue; }
	}

	public int CompareTo(object obj)
	{
		// A null or non-editor argument returns 1, so this editor sorts after it.
		if (obj is not ProjectItemEditor editor)
		{
			return 1;
		}
		if (editor.PreferredOrder == PreferredOrder)
		{
			// Ties, such as two editors both left at the default int.MaxValue, are broken by a
			// culture-sensitive comparison of their runtime type names.
			return GetType().Name.CompareTo(editor.GetType().Name);
		}
		return PreferredOrder.CompareTo(editor.PreferredOrder);
	}

	#region Component Designer generated code

	private void InitializeComponent()
	{
		SuspendLayout();
		// 
		// ProjectItemEditor
		// 
		Name = "ProjectItemEditor";
		ResumeLayout(false);

	}
	#endregion
}
