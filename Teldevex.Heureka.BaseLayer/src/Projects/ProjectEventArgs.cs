/*
 * Event data carrying one IProject, set at construction and exposed read-only.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Projects;

public class ProjectEventArgs : EventArgs
{
	private IProject _project;

	public IProject Project
	{
		get
		{
			return _project;
		}
	}

	public ProjectEventArgs(IProject project)
		: base()
	{
		_project = project;
	}
}
