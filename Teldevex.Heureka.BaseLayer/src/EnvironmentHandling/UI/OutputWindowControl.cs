/*
 * Shows the lines of one output pane from the shared OutputWindow in a read-only rich text box,
 * and mirrors pane additions, removals, clears, updates and active-pane changes into a pane combo
 * box. Pane events may be raised on any thread, so each handler re-posts itself to the UI thread
 * with BeginInvoke before it touches controls. _currentLine counts the lines already shown, so an
 * update appends only new lines, while a selection change or a clear redraws from line zero.
 * Updates to the "Warnings" pane turn on the toolbar's flashing marker, and activating that pane
 * turns it off.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling.UI
{
    public class OutputWindowControl : UserControl, IDisposable
    {
        /// <summary>
        /// Shared singleton; the handlers attached in the constructor are detached again in the
        /// explicit IDisposable.Dispose.
        /// </summary>
        private readonly OutputWindow _outputWindow;
        /// <summary>
        /// Pane whose lines are displayed; it stays null until a pane is selected in the combo box.
        /// </summary>
        private OutputWindowPane _currentPane;
        private int _currentLine;
        private IContainer components;
        private WarningToolstrip toolStrip1;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox panesToolStripComboBox;
        private ToolStripButton clearAllToolStripButton;
        private RichTextBox outputRichTextBox;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem clearAllToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem saveToFileToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton copyToolStripButton;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton saveToolStripButton;

        public OutputWindowControl()
        {
            InitializeComponent();

            _outputWindow = OutputWindow.Instance;

            foreach (OutputWindowPane pane in _outputWindow.GetOutputWindowPanes())
                panesToolStripComboBox.Items.Add(pane);

            if (panesToolStripComboBox.Items.Count > 0)
            {
                // Setting SelectedIndex raises SelectedIndexChanged, which activates this pane and
                // renders it in full.
                _currentPane = (OutputWindowPane)panesToolStripComboBox.Items[0];
                panesToolStripComboBox.SelectedIndex = 0;
            }

            // Subscribing after the initial fill means panes created later reach the combo box
            // through PaneAdded.
            _outputWindow.ActivePaneChanged += outputWindow_ActivePaneChanged;
            _outputWindow.PaneAdded += outputWindow_PaneAdded;
            _outputWindow.PaneRemoved += outputWindow_PaneRemoved;
            _outputWindow.PaneCleared += outputWindow_PaneCleared;
            _outputWindow.PaneUpdated += outputWindow_PaneUpdated;
            toolStrip1.WarningClicked += ToolStrip1OnWarningClicked;
        }

        private void ToolStrip1OnWarningClicked(object sender, EventArgs eventArgs)
        {
            // The toolstrip has already hidden its marker before raising WarningClicked.
            _outputWindow.GetPane("Warnings").Activate();
        }

        /// <summary>
        /// Redraws from scratch by emptying the box and resetting the counter so that update
        /// appends every line.
        /// </summary>
        private void updateAll(OutputWindowPane outputWindowPane)
        {
            // Takes the same lock as update; C# locks are re-entrant, so the nested lock in update
            // does not block.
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
                // Reading the count once ties _currentLine to exactly what was appended; lines
                // added during the loop are shown by the next update.
                int lineCount = outputWindowPane.LineCount;

                for (int i = _currentLine; i < lineCount; i++)
                    outputRichTextBox.AppendText(outputWindowPane[i] + Environment.NewLine);

                outputRichTextBox.ScrollToCaret();
                _currentLine = lineCount;
            }
        }
        private void outputWindow_PaneUpdated(object sender, OutputWindowEventArgs e)
        {
            // BeginInvoke queues the call with the same arguments and returns at once, so the
            // raising thread is not blocked.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_PaneUpdated),
                            new[] { sender, e });
                return;
            }

            // The marker is raised for every Warnings update, even when another pane is displayed.
            if (e.OutputWindowPane.Name == "Warnings")
            {
                toolStrip1.ShowWarning = true;
            }

            // Panes that are not displayed are skipped here; they are rendered in full when
            // selected.
            if (e.OutputWindowPane != _currentPane)
                return;

            update(e.OutputWindowPane);
        }

        private void outputWindow_PaneCleared(object sender, OutputWindowEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_PaneCleared),
                            new[] { sender, e });
                return;
            }

            if (e.OutputWindowPane != _currentPane)
                return;

            // A full redraw after a clear empties the box and resets _currentLine to the pane's
            // new count.
            updateAll(e.OutputWindowPane);
        }

        private void outputWindow_PaneRemoved(object sender, OutputWindowEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_PaneRemoved),
                            new[] { sender, e });
                return;
            }

            // IndexOf returns -1 for a pane not in the list, so the removal is skipped.
            int index = panesToolStripComboBox.Items.IndexOf(e.OutputWindowPane);

            if (index >= 0)
                panesToolStripComboBox.Items.RemoveAt(index);
        }

        private void outputWindow_ActivePaneChanged(object sender, OutputWindowEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_ActivePaneChanged),
                            new[] { sender, e });
                return;
            }

            // Viewing the Warnings pane counts as seeing the warnings, so the marker stops
            // flashing.
            if (e.OutputWindowPane.Name == "Warnings")
            {
                toolStrip1.ShowWarning = false;
            }

            // Changing SelectedItem only when it differs avoids a second SelectedIndexChanged that
            // would activate and redraw the pane again.
            if (!e.OutputWindowPane.Equals(panesToolStripComboBox.SelectedItem))
                panesToolStripComboBox.SelectedItem = e.OutputWindowPane;
        }

        private void outputWindow_PaneAdded(object sender, OutputWindowEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<OutputWindowEventArgs>(outputWindow_PaneAdded),
                            new[] { sender, e });
                return;
            }

            // A Warnings pane that already holds lines when it is added shows the marker at once.
            if (e.OutputWindowPane.Name == "Warnings" && e.OutputWindowPane.LineCount > 0)
            {
                toolStrip1.ShowWarning = true;                
            }

            panesToolStripComboBox.Items.Add(e.OutputWindowPane);
        }

        private void panesToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The type pattern skips a null selection.
            if (panesToolStripComboBox.SelectedItem is OutputWindowPane pane)
            {
                _currentPane = pane;

                pane.Activate();

                // A full redraw is needed because _currentLine belonged to the previously shown
                // pane.
                updateAll(pane);
            }
        }

        private void clearAllToolStripButton_Click(object sender, EventArgs e)
        {
            // Only the pane is cleared here; the display follows through the PaneCleared event.
            _currentPane?.Clear();
        }

        /// <summary>
        /// The singleton's events hold delegates to this control, so detaching them releases those
        /// references.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();

            if (_outputWindow != null)
            {
                _outputWindow.ActivePaneChanged -= outputWindow_ActivePaneChanged;
                _outputWindow.PaneAdded -= outputWindow_PaneAdded;
                _outputWindow.PaneRemoved -= outputWindow_PaneRemoved;
                _outputWindow.PaneCleared -= outputWindow_PaneCleared;
                _outputWindow.PaneUpdated -= outputWindow_PaneUpdated;
            }
        }
        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            outputRichTextBox.Copy();
        }

        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".rtf";
            dlg.Filter = "Rich Text File|*.rtf";

            // The dialog starts in the active project's folder when that folder exists.
            var activeProject = Service<Projects.IProjectService>.Get().ActiveProject;

            if (activeProject != null)
            {
                // GetDirectoryName returns null for a root path, hence the null check.
                var fileDir = System.IO.Path.GetDirectoryName(activeProject.FileName);

                if (fileDir != null && System.IO.Directory.Exists(fileDir))
                {
                    dlg.InitialDirectory = fileDir;
                }
            }

            if (dlg.ShowDialog() == DialogResult.OK)
                outputRichTextBox.SaveFile(dlg.FileName);
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            outputRichTextBox.SelectAll();
        }

        private void linkClicked(object sender, LinkClickedEventArgs e)
        {
            // UseShellExecute lets the shell open the link with its default handler.
            Process.Start(new ProcessStartInfo(e.LinkText) { UseShellExecute = true });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && _outputWindow != null)
            {
                _outputWindow.ActivePaneChanged -= outputWindow_ActivePaneChanged;
                _outputWindow.PaneAdded -= outputWindow_PaneAdded;
                _outputWindow.PaneRemoved -= outputWindow_PaneRemoved;
                _outputWindow.PaneCleared -= outputWindow_PaneCleared;
                _outputWindow.PaneUpdated -= outputWindow_PaneUpdated;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The toolbar buttons and the context-menu items share the same Click handlers, so both
        /// routes behave the same.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(OutputWindowControl));
            toolStrip1 = new WarningToolstrip();
            toolStripLabel1 = new ToolStripLabel();
            panesToolStripComboBox = new ToolStripComboBox();
            toolStripSeparator4 = new ToolStripSeparator();
            copyToolStripButton = new ToolStripButton();
            clearAllToolStripButton = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            saveToolStripButton = new ToolStripButton();
            outputRichTextBox = new RichTextBox();
            contextMenuStrip1 = new ContextMenuStrip(components);
            copyToolStripMenuItem = new ToolStripMenuItem();
            clearAllToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            selectAllToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            saveToFileToolStripMenuItem = new ToolStripMenuItem();
            toolStrip1.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // toolStrip1
            // 
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripLabel1, panesToolStripComboBox, toolStripSeparator4, copyToolStripButton, clearAllToolStripButton, toolStripSeparator3, saveToolStripButton });
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Name = "toolStrip1";
            toolStrip1.ShowWarning = false;
            // 
            // toolStripLabel1
            // 
            toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(toolStripLabel1, "toolStripLabel1");
            // 
            // panesToolStripComboBox
            // 
            panesToolStripComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            panesToolStripComboBox.Name = "panesToolStripComboBox";
            resources.ApplyResources(panesToolStripComboBox, "panesToolStripComboBox");
            panesToolStripComboBox.SelectedIndexChanged += panesToolStripComboBox_SelectedIndexChanged;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // 
            // copyToolStripButton
            // 
            copyToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            copyToolStripButton.Image = Resource1.Copy;
            resources.ApplyResources(copyToolStripButton, "copyToolStripButton");
            copyToolStripButton.Name = "copyToolStripButton";
            copyToolStripButton.Click += copyToolStripButton_Click;
            // 
            // clearAllToolStripButton
            // 
            clearAllToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            clearAllToolStripButton.Image = Resource1.ClearAll;
            resources.ApplyResources(clearAllToolStripButton, "clearAllToolStripButton");
            clearAllToolStripButton.Name = "clearAllToolStripButton";
            clearAllToolStripButton.Click += clearAllToolStripButton_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // saveToolStripButton
            // 
            saveToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            saveToolStripButton.Image = Resource1.Save;
            resources.ApplyResources(saveToolStripButton, "saveToolStripButton");
            saveToolStripButton.Name = "saveToolStripButton";
            saveToolStripButton.Click += saveToolStripButton_Click;
            // 
            // outputRichTextBox
            // 
            outputRichTextBox.BackColor = SystemColors.Window;
            outputRichTextBox.ContextMenuStrip = contextMenuStrip1;
            resources.ApplyResources(outputRichTextBox, "outputRichTextBox");
            outputRichTextBox.Name = "outputRichTextBox";
            outputRichTextBox.ReadOnly = true;
            outputRichTextBox.LinkClicked += linkClicked;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { copyToolStripMenuItem, clearAllToolStripMenuItem, toolStripSeparator1, selectAllToolStripMenuItem, toolStripSeparator2, saveToFileToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
            // 
            // copyToolStripMenuItem
            // 
            copyToolStripMenuItem.Image = Resource1.Copy;
            resources.ApplyResources(copyToolStripMenuItem, "copyToolStripMenuItem");
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.Click += copyToolStripButton_Click;
            // 
            // clearAllToolStripMenuItem
            // 
            clearAllToolStripMenuItem.Image = Resource1.ClearAll;
            resources.ApplyResources(clearAllToolStripMenuItem, "clearAllToolStripMenuItem");
            clearAllToolStripMenuItem.Name = "clearAllToolStripMenuItem";
            clearAllToolStripMenuItem.Click += clearAllToolStripButton_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // selectAllToolStripMenuItem
            // 
            selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            selectAllToolStripMenuItem.Click += selectAllToolStripMenuItem_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // saveToFileToolStripMenuItem
            // 
            saveToFileToolStripMenuItem.Image = Resource1.Save;
            resources.ApplyResources(saveToFileToolStripMenuItem, "saveToFileToolStripMenuItem");
            saveToFileToolStripMenuItem.Name = "saveToFileToolStripMenuItem";
            saveToFileToolStripMenuItem.Click += saveToolStripButton_Click;
            // 
            // OutputWindowControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(outputRichTextBox);
            Controls.Add(toolStrip1);
            Name = "OutputWindowControl";
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
