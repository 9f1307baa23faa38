using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Teldevex.Heureka.BaseLayer.Services;
namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling
{
	/// <summary>
	/// Holds the lines of one named pane. Changes are reported through the owning OutputWindow.
	/// </summary>
	public class OutputWindowPane
	{
		private OutputWindow _outputWindow;
		public string Name { get; private set; }
		private readonly List<string> _lines;

		public string this[int index]
		{
			get
			{
				return _lines[index];
			}
		}

		public int LineCount
		{
			get { return _lines.Count; }
		}

		internal OutputWindowPane(OutputWindow outputWindow, string name)
		{
			_outputWindow = outputWindow;
			Name = name;
			_lines = new List<string>();
		}

		/// <summary>
		/// The pane list of the output window shows each pane by its name.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		public AutoResetEvent AutoResetEvent { get; set; }

		[Obsolete("Should not have to set this explicitly from the client.")]
		public bool Updated { get; set; }

		public void OutputString(string message, params object[] par)
		{
			// A null argument array drops the message without raising PaneUpdated. With no
			// arguments the message is stored as is, so braces in it need no escaping.
			lock (_lines)
			{
				// if n oobjects are provided we assume its a string with format
				if (par == null) return;
				_lines.Add(par.Length > 0 ? string.Format(message, par) : message);
			}
			// Raised after the lock is released, so handlers do not run while holding it.
			_outputWindow.OnPaneUpdated(this);
		}

		public void Clear()
		{
			lock (_lines)
			{
				_lines.Clear();
			}
			_outputWindow.OnPaneCleared(this);
		}

		public void Activate()
		{
			_outputWindow.ActivePane = this;
		}
	}
}
