/*
 * Accepts status panels and progress reports from the mapping component and ignores them; every
 * method returns at once and keeps no state.
 */
using System;
using DotSpatial.Controls.Header;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	public class DummyStatusControl : IStatusControl, IProgressHandler
	{
		public void Progress(int percent, string message)
		{			
		}

		public void Reset()
		{			
		}

		public void Add(StatusPanel panel)
		{			
		}

		public void Remove(StatusPanel panel)
		{			
		}
	}
}
