/*
 * Meets DotSpatial's header interface without any toolbar: Add hands the same item back, the other
 * calls do nothing, and MEF exports the class as IHeaderControl.
 */
using System;
using System.ComponentModel.Composition;
using DotSpatial.Controls.Header;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	[Export(typeof(IHeaderControl))]
	public class DummyHeaderControl : IHeaderControl
	{
		public object Add(HeaderItem item)
		{
			return item;
		}

		public void Remove(string key)
		{
		}

		public void RemoveAll()
		{
		}

		public void SelectRoot(string key)
		{
		}

		public event EventHandler<RootItemEventArgs> RootItemSelected;
	}
}
