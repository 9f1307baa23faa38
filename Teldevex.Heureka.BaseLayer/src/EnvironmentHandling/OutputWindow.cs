/*
 * Keeps a single shared set of named output panes and raises events when panes are added, removed,
 * cleared, written to or made active. The General pane is created in the constructor, stays first
 * in the list and cannot be removed. The static helpers write by pane name and create the pane on
 * first use. Panes report clears and writes back through OnPaneCleared and OnPaneUpdated, so every
 * notification comes from this object's events. Handlers run synchronously on whichever thread
 * made the call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling
{
	public class OutputWindow
	{
		public static readonly OutputWindow Instance = new OutputWindow();

		private readonly OutputWindowPane _generalPane;
		private readonly List<OutputWindowPane> _outputWindowPanes;
		private OutputWindowPane _activePane;
		public const string WarningsTitle = "Warnings";
		public const string GeneralTitle = "General";
		public event EventHandler<OutputWindowEventArgs> PaneAdded;
		public event EventHandler<OutputWindowEventArgs> PaneRemoved;
		public event EventHandler<OutputWindowEventArgs> PaneCleared;
		public event EventHandler<OutputWindowEventArgs> PaneUpdated;
		public event EventHandler<OutputWindowEventArgs> ActivePaneChanged;


		public ReadOnlyCollection<OutputWindowPane> GetOutputWindowPanes()
		{
			return _outputWindowPanes.AsReadOnly();
		}

		public OutputWindowPane ActivePane
		{
			get { return _activePane; }
			// The event is raised only when a different instance is assigned. The setter is
			// internal, so panes switch through OutputWindowPane.Activate.
			internal set
			{
				if (!ReferenceEquals(value, _activePane))
				{
					_activePane = value;
					OnActivePaneChanged(_activePane);
				}
			}
		}
		public static void OutputGeneral(string message, params object[] par)
		{
			OutputPane(GeneralTitle, message, par);
		}
		public static void OutputWarning(string message, params object[] par)
		{
			OutputPane(WarningsTitle, message, par);
		}
		/// <summary>
		/// The message is treated as a format string only when arguments are supplied; with none it
		/// is stored as is.
		/// </summary>
		public static void OutputPane(string paneName, string message, params object[] par)
		{
			Instance.GetPane(paneName).OutputString(message, par);
		}
		private void OnPaneAdded(OutputWindowPane pane)
		{
			var handler = PaneAdded;
			if (handler != null) handler(this, new OutputWindowEventArgs(pane));
		}
		private void OnPaneRemoved(OutputWindowPane pane)
		{
			var handler = PaneRemoved;
			if (handler != null) handler(this, new OutputWindowEventArgs(pane));
		}
		private void OnActivePaneChanged(OutputWindowPane pane)
		{
			var handler = ActivePaneChanged;
			if (handler != null) handler(this, new OutputWindowEventArgs(pane));
		}
		internal void OnPaneCleared(OutputWindowPane pane)
		{
			var handler = PaneCleared;
			if (handler != null) handler(this, new OutputWindowEventArgs(pane));
		}
		internal void OnPaneUpdated(OutputWindowPane pane)
		{
			var handler = PaneUpdated;
			if (handler != null) handler(this, new OutputWindowEventArgs(pane));
		}

		internal OutputWindow()
		{
			_generalPane = new OutputWindowPane(this, GeneralTitle);
			_outputWindowPanes = new List<OutputWindowPane> { _generalPane };
			_activePane = _outputWindowPanes[0];
		}

		/// <summary>
		/// The name match is an ordinal, case-sensitive comparison. For example, "warnings" creates
		/// a new pane separate from the "Warnings" pane. PaneAdded is raised before the pane is
		/// returned, so at that moment the new pane holds no lines yet.
		/// </summary>
		public OutputWindowPane GetPane(string name)
		{
			var pane = _outputWindowPanes.FirstOrDefault(p => p.Name.Equals(name));
			if (pane != null)
				return pane;

			var newPane = new OutputWindowPane(this, name);
			_outputWindowPanes.Add(newPane);
			OnPaneAdded(newPane);
			return newPane;
		}

		/// <summary>
		/// Unknown panes and the General pane are ignored. Subscribers get PaneRemoved first. If
		/// the removed pane was active, ActivePaneChanged for General follows.
		/// </summary>
		public void RemovePane(OutputWindowPane pane)
		{
			if (_outputWindowPanes.Contains(pane) && !_generalPane.Equals(pane))
			{
				_outputWindowPanes.Remove(pane);
				OnPaneRemoved(pane);
				if (ActivePane.Equals(pane))
				{
					ActivePane = _generalPane;
				}
			}
		}
	}
}
