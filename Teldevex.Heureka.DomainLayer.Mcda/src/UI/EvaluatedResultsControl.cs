/*
 * A user control that shows the evaluated results of the current MCDA model for one stakeholder,
 * either as a table or as a chart child control, switched by two radio buttons. When the active
 * project changes it takes the current model, moves its fetch-completed subscription to that model
 * and rebuilds the stakeholder list. A finished fetch refreshes the list, restores the previous
 * choice by name and redraws both children. It also exports the table as a CSV file, and exports
 * each leaf node's value functions as one CSV per leaf, sampled over the x range that all
 * stakeholders' functions cover together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PlanEvalWeb.Data.Data;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
    /// <summary>
    /// Control displays the evaluated results per stakeholder as a table or a chart.
    /// </summary>
    public partial class EvaluatedResultsControl : UserControl, IContentImage
    {
        public IStakeholder SelectedStakeholder
        {
            get { return (IStakeholder)cmbStakeholder.SelectedItem; }
        }

        /// <summary>
        /// Kept from construction and passed to the model on every fetch from the web server.
        /// </summary>
        private PlanEvalDbContext _context;
        /// <summary>
        /// Set only by the project-change handler; while it is null, UpdateStakeholderList does
        /// nothing.
        /// </summary>
        private McdaModel _model;

        #region Contructor and init

        public EvaluatedResultsControl(PlanEvalDbContext context)
        {
            InitializeComponent();
            _context = context;

            Service<IProjectService>.Get().ActiveProjectChanged +=
                delegate
                {
                    // Detaches from the previous model first, so fetches on that model no longer
                    // refresh this control and the handler is not attached twice.
                    if (_model != null)
                        _model.FetchFromWebComplete -= OnFetchCompleted;
                    _model = McdaModel.GetCurrentMcdaModel();
                    UpdateStakeholderList();
                    if (_model != null)
                    {
                        _model.FetchFromWebComplete += OnFetchCompleted;
                    }
                };

            // Both children get a reference back to this control before any list or result update
            // runs.
            evaluatedResultsChartUserControl.EvaluatedResultsControl = this;
            evaluatedResultsTableUserControl.EvaluatedResultsControl = this;
            // _model is still null at this point, so the list stays empty until the active project
            // changes.
            UpdateStakeholderList();
            evaluatedResultsChartUserControl.XAxisContentsChanged += evaluatedResultsChartUserControl_XAxisContentsChanged;
        }

        private void evaluatedResultsChartUserControl_XAxisContentsChanged(EvaluatedResultsChartControl.XAxisContents xAxisContents)
        {
            enableOrDisableCmbStakeholder(xAxisContents);
        }

        private void enableOrDisableCmbStakeholder(EvaluatedResultsChartControl.XAxisContents xAxisContents)
        {
            // With stakeholders on the chart's x axis the chart already spans all of them, so the
            // combo is locked on the aggregate entry; changing the selection raises
            // SelectedIndexChanged, which refreshes the results.
            if (xAxisContents == EvaluatedResultsChartControl.XAxisContents.Stakeholders)
            {
                cmbStakeholder.Enabled = false;
                cmbStakeholder.SelectedItem = Stakeholder.AggregateStakeholder;
            }
            else
            {
                cmbStakeholder.Enabled = true;
            }
        }

        public void UpdateStakeholderList()
        {
            if (_model == null)
            {
                return;
            }
            cmbStakeholder.DisplayMember = "Name";
            // The current selection is saved before Clear, then put back after the list is
            // rebuilt; with no previous selection, the aggregate entry becomes the default.
            var item = cmbStakeholder.SelectedItem;
            cmbStakeholder.Items.Clear();
            // The aggregate entry always comes first, ahead of the model's regular and temporary
            // stakeholders.
            cmbStakeholder.Items.Add(Stakeholder.AggregateStakeholder);
            if (item == null)
            {
                item = Stakeholder.AggregateStakeholder;
            }
            foreach (var s in _model.StakeHoldersAndTemporaryStakeholders)
            {
                cmbStakeholder.Items.Add(s);
            }
            cmbStakeholder.SelectedItem = item;
        }

        /// <summary>
        /// Fetches the results of the current model from the web server
        /// </summary>
        private void btnUpdateResults_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from the fetch is shown in an error dialog rather than passed on
                // to the WinForms click dispatch.
                McdaModel.GetCurrentMcdaModel().FetchFromWebServer(_context);
            }
            catch (Exception ex)
            {
                ErrorDialog dialog = new ErrorDialog(ex, true);
                dialog.ShowDialog();
            }
        }

        private void OnFetchCompleted(object sender, EventArgs eventArgs)
        {
            // The completion event can arrive off the UI thread; Invoke re-enters this method
            // synchronously on the UI thread before any control is touched.
            if (InvokeRequired)
            {
                Invoke(new Action( () => OnFetchCompleted(this, eventArgs)));
            }
            else
            {
                var oldStakeholder = cmbStakeholder.SelectedItem as IStakeholder;
                UpdateStakeholderList();
                if (oldStakeholder != null)
                {
                    // The earlier choice is found again by Name rather than by reference, so an
                    // entry with the same name is selected even when the rebuilt list holds a
                    // different object for it.
                    for (int i = 0; i < cmbStakeholder.Items.Count; i++)
                    {
                        var stakeholder = cmbStakeholder.Items[i] as IStakeholder;
                        if (stakeholder != null && stakeholder.Name == oldStakeholder.Name )
                        {
                            cmbStakeholder.SelectedIndex = i;
                            break;
                        }
                    }
                }
                UpdateResults();
            }
        }

        public void UpdateResults()
        {
            // Returns without redrawing when nothing is selected, for example while the combo is
            // still empty.
            if (!(cmbStakeholder.SelectedItem is IStakeholder))
            {
                return;
            }
            evaluatedResultsTableUserControl.UpdateResults();
            evaluatedResultsChartUserControl.UpdateResults();
        }

        #endregion

        #region Event-handlers

        public System.Windows.Forms.ImageList ImageList
        {
            get { return imageList1; }
        }


        // returns the ImageIndex of an icon that represents the content
        public int ImageIndex
        {
            // Index 0 is the only image in imageList1 as set up by the designer.
            get { return 0; }
        }


        private void cmbStakeholder_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateResults();
        }

        #endregion  

        /// <summary>
        /// Both radio buttons share this handler, so it runs once for the button being unchecked
        /// and once for the one being checked; it reads both current states, so either order gives
        /// the same result.
        /// </summary>
        private void TableChartRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            evaluatedResultsChartUserControl.Visible = ChartRadioButton.Checked;
            evaluatedResultsTableUserControl.Visible = TableRadioButton.Checked;
            if (ChartRadioButton.Checked)
            {
                enableOrDisableCmbStakeholder(evaluatedResultsChartUserControl.SelectedXAxisContents);
            }
            else
            {
                // The table view always lets the user pick a stakeholder.
                cmbStakeholder.Enabled = true;
            }
        }

        private void _exportDataButton_Click(object sender, EventArgs e)
        {
            // Opens the export menu directly under the button, at its left edge in the button's
            // own coordinates.
            contextMenuStrip1.Show(_exportDataButton, new System.Drawing.Point(0, _exportDataButton.Height));
        }

        private void exportTableToCsvToolStripMenuItem_Click(object sender, EventArgs e)
        {
            exportTableToCsv();
        }

        private void exportValueFunctionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            exportValueFunctions();
        }


        private void exportTableToCsv()
        {
            var saveFileDialog = new SaveFileDialog()
            {
                Filter = "Csv files (*.csv)|*.csv",
            };
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            try
            {
                // FileMode.Create overwrites an existing file; Encoding.Unicode.GetBytes writes
                // UTF-16 little-endian bytes with no byte-order mark.
                using (var stream = new FileStream(saveFileDialog.FileName, FileMode.Create))
                {
                    var csvString = evaluatedResultsTableUserControl.GetTableAsCsv();
                    var bytes = System.Text.Encoding.Unicode.GetBytes(csvString);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog(this);
            }
        }

        private void exportValueFunctions()
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            if (folderBrowserDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            // No null check is done here; the Opening handler enables this menu item only when a
            // current model exists.
            var model = McdaModel.GetCurrentMcdaModel();
            var root = model.RootNode;
            var stakeHolders = model.StakeHoldersAndTemporaryStakeholders;

            try
            {
                writeValueFunctionsToFolder(model, root, stakeHolders, folderBrowserDialog.SelectedPath);
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog(this);
            }
        }

        private void writeValueFunctionsToFolder(McdaModel model, GCNode node, IList<IStakeholder> stakeholders, string outputDirectory)
        {
            // The culture's list separator is used as the CSV column delimiter, and numbers
            // written below also follow the current culture, so the file fits that culture's
            // spreadsheet settings.
            string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            // Nodes without children are the leaves; every other node only recurses, so one file
            // is written per leaf in the tree.
            if (node.ChildNodes.Count == 0)
            {
                // -- goal node: write csv file with value function evaluation -- 
                var valueFunctions = new Dictionary<Guid, ValueFunction>();
                double left = 0;
                double right = 0;
                bool first = true;

                // collect value functions for each stakeholder
                foreach (var s in stakeholders)
                {
                    // Stakeholders with an empty value function id get no entry and later produce
                    // empty cells.
                    var valueFunctionId = node.WeightManagers[s].ValueFunction;
                    if (valueFunctionId != Guid.Empty)
                    {
                        var valueFunction = model.GetValueFunction(s, valueFunctionId);
                        // Dictionary.Add throws if two stakeholders share a Guid; the caller's
                        // catch shows that as an error dialog.
                        valueFunctions.Add(s.Guid, valueFunction);

                        // update definition curve left and right boundaries
                        foreach (var point in valueFunction.Function.Points)
                        {
                            // The flag makes the first point seen set both bounds, so left and
                            // right become the smallest and largest X over all collected
                            // functions.
                            if (first || point.X < left)
                                left = point.X;
                            if (first || point.X > right)
                                right = point.X;
                            first = false;
                        }
                    }
                }

                // No file is written when no function has points or all points share one X, since
                // there is no range to sample.
                if (left.Equals(right))
                    return;

                // create output file
                var invalid = System.IO.Path.GetInvalidFileNameChars();
                // Characters that are invalid in file names are removed from the node name; leaves
                // whose cleaned names are equal write to the same file, and the later one
                // overwrites the earlier.
                string outputFilename = System.IO.Path.Combine(outputDirectory, new string((node.Name + ".csv").Where(x => !invalid.Contains(x)).ToArray()));
                using (var stream = new StreamWriter(new FileStream(outputFilename, System.IO.FileMode.Create)))
                {
                    // write csv headers
                    foreach (var s in stakeholders)
                    {
                        // Every header begins with the separator, so the first (x) column has an
                        // empty header.
                        stream.Write(separator + s.Name);
                    }
                    stream.WriteLine();

                    // write one line for each x-value
                    double increment;
                    double difference = right - left;
                    // Small ranges get about 200 steps: a range of 10 gives a step of 0.05. Larger
                    // ranges use integer division to round to a multiple of 0.5: 120 gives (170 /
                    // 100) * 0.5 = 0.5, and 260 gives (310 / 100) * 0.5 = 1.5.
                    if (difference < 50)
                    {
                        increment = difference / 200.0;
                    }
                    else
                    {
                        increment = ((int)difference + 50) / 100 * 0.5;
                    }

                    // Math.Min clamps the last step to exactly right, so the final sample is taken
                    // at the upper bound no matter how the additions round.
                    for (double x = left; x <= right; x = Math.Min(right, x + increment))
                    {
                        // write x-value
                        stream.Write(x);

                        // write a 'y' value for each stakeholder
                        foreach (var s in stakeholders)
                        {
                            stream.Write(separator);

                            ValueFunction v;
                            if (valueFunctions.TryGetValue(s.Guid, out v) && v != null)
                            {
                                stream.Write(v.Function.GetYValue(x));
                            }
                        }
                        
                        // Once x reaches right it stays there, so this break ends the loop; it
                        // comes before WriteLine, so the file has no trailing line break.
                        if (x.Equals(right))
                            break;

                        stream.WriteLine();
                    } 
                }
            }
            else
            {
                // -- not goal: recursively step down in tree -- 
                foreach (var childNode in node.ChildNodes)
                {
                    writeValueFunctionsToFolder(model, childNode, stakeholders, outputDirectory);
                }
            }
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var mcdaModel = McdaModel.GetCurrentMcdaModel();
            // Value function export is offered only for a current model whose weight method is
            // ValueFunction.
            exportValueFunctionsToolStripMenuItem.Enabled = mcdaModel != null && mcdaModel.PlanWeightMethod == WeightMethod.ValueFunction;
        }
    }
}
