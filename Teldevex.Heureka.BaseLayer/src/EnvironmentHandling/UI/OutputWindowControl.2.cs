/*
 * Shows OutputWindow.Instance in a control: a combo box lists the panes and a rich text box shows
 * the lines of the selected pane. The constructor subscribes to all five window events, and
 * disposal removes those subscriptions. Each handler re-posts itself to the UI thread with
 * BeginInvoke. _currentLine lets writes append only the lines not yet shown, while clearing or
 * switching panes rebuilds the text from the start. The toolbar warning indicator turns on when
 * the Warnings pane gets output. It turns off when that pane becomes active or the indicator is
 * clicked.
 */
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling.UI
{
	/// <summary>
	/// Writes messages to an OutputWindowPane.
	/// </summary>
	public partial class OutputWindowControl : UserControl, IDisposable
	{
		private readonly OutputWindow _outputWindow;
		private OutputWindowPane _currentPane;
		/// <summary>
		/// Number of lines of _currentPane already appended to the text box.
		/// </summary>
		private int _currentLine;
		/// <summary>
		/// Removes the same handlers as the Disposed handler. Running both is harmless, because
		/// removing a delegate that is not subscribed does nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
			base.Dispose();
			if (_outputWindow != null)
			{
				_outputWindow.ActivePaneChanged -= outputWindow_ActivePaneChanged;
				_outputWindow.PaneAdded -= outputWindow_PaneAdded;
				_outputWindow.PaneRemoved -= outputWindow_PaneRemoved;
				_outputWindow.PaneCleared -= outputWindow_PaneCleared;
				_outputWindow.PaneUpdated -= outputWindow_PaneUpdated;
			}
		}

		public OutputWindowControl()
		{
			InitializeComponent();

			_outputWindow = OutputWindow.Instance;
			foreach (var pane in _outputWindow.GetOutputWindowPanes())
			{
				panesToolStripComboBox.Items.Add(pane);
			}
			if (panesToolStripComboBox.Items.Count > 0)
			{
				// General is always first in the pane list. Setting SelectedIndex raises
				// SelectedIndexChanged, which activates the pane and loads its existing lines. The
				// window events are subscribed only afterwards.
				_currentPane = (OutputWindowPane)panesToolStripComboBox.Items[0];
				panesToolStripComboBox.SelectedIndex = 0;
			}
			_outputWindow.ActivePaneChanged += outputWindow_ActivePaneChanged;
			_outputWindow.PaneAdded += outputWindow_PaneAdded;
			_outputWindow.PaneRemoved += outputWindow_PaneRemoved;
			_outputWindow.PaneCleared += outputWindow_PaneCleared;
			_outputWindow.PaneUpdated += outputWindow_PaneUpdated;
			toolStrip1.WarningClicked += ToolStrip1OnWarningClicked;
			Disposed += OutputWindowControl_Disposed;
		}

		private void OutputWindowControl_Disposed(object sender, EventArgs e)
		{
			if (_outputWindow != null)
			{
				_outputWindow.ActivePaneChanged -= outputWindow_ActivePaneChanged;
				_outputWindow.PaneAdded -= outputWindow_PaneAdded;
				_outputWindow.PaneRemoved -= outputWindow_PaneRemoved;
				_outputWindow.PaneCleared -= outputWindow_PaneCleared;
				_outputWindow.PaneUpdated -= outputWindow_PaneUpdated;
			}
		}
		private void ToolStrip1OnWarningClicked(object sender, EventArgs eventArgs)
		{
			// Creates the Warnings pane if it does not exist. Activate raises ActivePaneChanged,
			// which selects the pane in the combo box and so switches the display.
			var pane = _outputWindow.GetPane(OutputWindow.WarningsTitle);
			pane.Activate();
		}

		/// <summary>
		/// Resetting the counter to 0 makes update rewrite every line of the pane.
		/// </summary>
		private void updateAll(OutputWindowPane outputWindowPane)
		{
			lock (outputWindowPane)
			{
				outputRichTextBox.Clear();
				_currentLine = 0;
				update(outputWindowPane);
			}
		}

		private void update(OutputWindowPane outputWindowPane)
		{
			lock (outputWindowPane)
			{
				var lineCount = outputWindowPane.LineCount;

				for (int i = _currentLine; i < lineCount; i++)
				{
					outputRichTextBox.AppendText(outputWindowPane[i] + Environment.NewLine);
				}
				outputRichTextBox.ScrollToCaret();
				_currentLine = lineCount;
			}
		}

		private void outputWindow_PaneUpdated(object sender, OutputWindowEventArgs e)
		{
			// BeginInvoke queues this handler on the UI thread with the same arguments and returns
			// at once, so the writing thread does not wait for the UI.
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_PaneUpdated), sender, e);
				return;
			}
			// This runs for every Warnings write, even while that pane is the one displayed.
			if (e.OutputWindowPane.Name == OutputWindow.WarningsTitle)
			{
				toolStrip1.ShowWarning = true;
			}
			// Writes to other panes are not shown now; their lines appear through updateAll when
			// that pane is selected.
			if (!ReferenceEquals(e.OutputWindowPane, _currentPane)) return;

			update(e.OutputWindowPane);
		}

		private void outputWindow_PaneCleared(object sender, OutputWindowEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_PaneCleared), sender, e);
				return;
			}
			// The cleared pane has no lines, so updateAll empties the box and sets the counter to
			// 0.
			if (!ReferenceEquals(e.OutputWindowPane, _currentPane)) return;

			updateAll(e.OutputWindowPane);
		}

		private void outputWindow_PaneRemoved(object sender, OutputWindowEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_PaneRemoved), sender, e);
				return;
			}

			// If the removed pane was active, the ActivePaneChanged that follows selects General.
			var index = panesToolStripComboBox.Items.IndexOf(e.OutputWindowPane);
			if (index >= 0)
			{
				panesToolStripComboBox.Items.RemoveAt(index);
			}
		}

		private void outputWindow_ActivePaneChanged(object sender, OutputWindowEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_ActivePaneChanged), sender, e);
				return;
			}
			// Making the Warnings pane active counts as having seen the warnings.
			if (e.OutputWindowPane.Name == OutputWindow.WarningsTitle)
			{
				toolStrip1.ShowWarning = false;
			}
			// Setting SelectedItem raises SelectedIndexChanged, which calls Activate again. That
			// call is a no-op for the same pane, so the loop ends. The check skips the round trip
			// when the pane is already selected.
			if (!e.OutputWindowPane.Equals(panesToolStripComboBox.SelectedItem))
			{
				panesToolStripComboBox.SelectedItem = e.OutputWindowPane;
			}
		}

		private void outputWindow_PaneAdded(object sender, OutputWindowEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_PaneAdded), sender, e);
				return;
			}
			// When this handler was queued through BeginInvoke, the first line may already be in
			// the pane. Otherwise the PaneUpdated that follows turns the indicator on.
			if (e.OutputWindowPane.Name == OutputWindow.WarningsTitle && e.OutputWindowPane.LineCount > 0)
			{
				toolStrip1.ShowWarning = true;
			}
			panesToolStripComboBox.Items.Add(e.OutputWindowPane);
		}

		private void panesToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			var pane = panesToolStripComboBox.SelectedItem as OutputWindowPane;
			if (pane != null)
			{
				_currentPane = pane;
				pane.Activate();
				updateAll(pane);
			}
		}

		private void clearAllToolStripButton_Click(object sender, EventArgs e)
		{
			if (_currentPane != null)
			{
				_currentPane.Clear();
			}
		}

		private void copyToolStripButton_Click(object sender, EventArgs e)
		{
			outputRichTextBox.Copy();
		}

		/// <summary>
		/// Saves what the text box currently shows, which is the selected pane's lines, as RTF. The
		/// dialog starts in the active project's folder only when that folder exists.
		/// </summary>
		private void saveToolStripButton_Click(object sender, EventArgs e)
		{
			var saveFileDialog = new SaveFileDialog
			{
				DefaultExt = ".rtf",
				Filter = "Rich Text File|*.rtf"
			};

			var activeProject = Service<IProjectService>.Get().ActiveProject;
			if (activeProject != null)
			{
				// GetDirectoryName returns null for a root path, so the null check comes before
				// Directory.Exists.
				var tempDir = Path.GetDirectoryName(activeProject.FileName);
				var fileName = tempDir;
				if (tempDir != null && Directory.Exists(fileName))
				{
					saveFileDialog.InitialDirectory = fileName; 
				}
			}
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				outputRichTextBox.SaveFile(saveFileDialog.FileName);
			}
		}

		private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			outputRichTextBox.SelectAll();
		}

		private void linkClicked(object sender, LinkClickedEventArgs e)
		{
			// Passes the clicked link text to the operating system shell to open.
			Process.Start(e.LinkText);
		}
	}
}
