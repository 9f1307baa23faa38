/*
 * Meets IDockManager without any docking: panels passed to Add are neither kept nor shown, and
 * select, hide, show, remove and layout calls have no effect. The interface's events are declared,
 * but this class raises none of them.
 */
using System;
using System.ComponentModel.Composition;
using DotSpatial.Controls.Docking;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	public class DummyDockManager : IDockManager
	{
		#region IDockManager Members

		public void Add(DockablePanel panel)
		{
		}

		public void Remove(string key)
		{
		}

		public void ResetLayout()
		{
		}

		public void SelectPanel(string key)
		{
		}

		public void HidePanel(string key)
		{
		}

		public void ShowPanel(string key)
		{
		}

		public event EventHandler<DockablePanelEventArgs> ActivePanelChanged;

		public event EventHandler<DockablePanelEventArgs> PanelClosed;

		public event EventHandler<DockablePanelEventArgs> PanelAdded;

		public event EventHandler<DockablePanelEventArgs> PanelRemoved;

		public event EventHandler<DockablePanelEventArgs> PanelHidden;

		#endregion
	}
}
