/*
 * Event data carrying one IProjectItem, set at construction and exposed read-only.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Projects;

public class ProjectItemEventArgs : EventArgs
{
	private IProjectItem _item;

	public IProjectItem Item
	{
		get
		{
			return _item;
		}
	}

	public ProjectItemEventArgs(IProjectItem item)
		: base()
	{
		_item = item;
	}
}
