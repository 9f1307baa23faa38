/*
 * The result list of the result pages: the active project's simulations (of the chosen simulation
 * type, and only those holding TreatmentUnitGuid when it is set) and, for optimization results,
 * the optimizations of the chosen simulation below them. View (or a double click) raises
 * ViewSelectedRow with the chosen results; the toolbar also renames and deletes them. A Monte
 * Carlo optimization's runs are picked in a small selector, which ReopenMonteCarloSelector opens
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    /// <summary>
    /// The split container is added before the toolbar so that the toolbar docks first and takes
    /// the top edge; the Fill-docked split then uses only the space below it, and swapping the two
    /// Add calls would let the toolbar cover the lists.
    /// </summary>
    public class ResultListControl : UserControl
    {
        private readonly ToolStrip _toolStrip = new ToolStrip();
        private readonly ToolStripComboBox _simulationTypeComboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ToolStripComboBox _resultTypeComboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ListBox _simulationList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, DisplayMember = nameof(IResultHeader.DisplayName) };
        private readonly ListBox _resultList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, SelectionMode = SelectionMode.MultiExtended, DisplayMember = nameof(IResultHeader.DisplayName) };
        private readonly SplitContainer _split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        private ResultType _resultType = ResultType.Simulation;
        /// <summary>
        /// One Monte Carlo run picked in the selector dialog. While it is set, GetSelectedResults
        /// in optimization mode returns only this run and ignores the list selection.
        /// ViewSimulation and viewSelected clear it.
        /// </summary>
        private IOptimization _monteCarloChild;

        /// <summary>The results a list row stands for.</summary>
        public class ResultHeaderEventArgs : EventArgs
        {
            public ResultHeaderEventArgs(IList<IResultHeader> resultHeaders)
            {
                ResultHeaders = resultHeaders;
            }

            public IList<IResultHeader> ResultHeaders { get; }
        }

        /// <summary>
        /// Raised by ViewSimulation in simulation mode, by viewSelected, and after a run is picked
        /// in ReopenMonteCarloSelector; handlers receive the list GetSelectedResults builds at that
        /// moment.
        /// </summary>
        public event EventHandler<ResultHeaderEventArgs> ViewSelectedRow;

        public ResultListControl()
        {
            // Strategic is selected before the SelectedIndexChanged handler is attached below, so
            // this does not load simulations; the first load happens on Load.
            _simulationTypeComboBox.Items.AddRange(Enum.GetValues(typeof(SimulationType)).Cast<object>().ToArray());
            _simulationTypeComboBox.SelectedItem = SimulationType.Strategic;
            // Index 0 means simulation and index 1 means optimization; the handler below and the
            // ResultType setter both map by these indexes, so the item order must stay.
            _resultTypeComboBox.Items.AddRange(new object[] { Resources.ResultListControl_resultTypeSimulation, Resources.ResultListControl_resultTypeOptimization });
            _resultTypeComboBox.SelectedIndex = 0;
            var view = new ToolStripButton(Resources.ResultListControl_viewOptimizationResultDetails);
            var rename = new ToolStripButton(Resources.ResultListControl_Rename);
            // The delete button reuses the confirmation question from deleteSelected, with its
            // trailing question marks trimmed.
            var delete = new ToolStripButton(Resources.ResultListControl_deleteResult_.TrimEnd('?'));
            var help = new ToolStripButton("?");
            _toolStrip.Items.AddRange(new ToolStripItem[] { _resultTypeComboBox, _simulationTypeComboBox, view, rename, delete, help });
            _split.Panel1.Controls.Add(_simulationList);
            _split.Panel2.Controls.Add(_resultList);
            Controls.Add(_split);
            Controls.Add(_toolStrip);

            _simulationTypeComboBox.SelectedIndexChanged += (s, e) => loadSimulations();
            _resultTypeComboBox.SelectedIndexChanged += (s, e) => ResultType = _resultTypeComboBox.SelectedIndex == 0 ? ResultType.Simulation : ResultType.Optimization;
            // Any change of the chosen simulation runs ViewSimulation, which in simulation mode
            // raises ViewSelectedRow at once, so a single click already views a simulation.
            _simulationList.SelectedIndexChanged += (s, e) => ViewSimulation();
            _simulationList.DoubleClick += (s, e) => viewSelected();
            _resultList.DoubleClick += (s, e) => viewSelected();
            view.Click += (s, e) => viewSelected();
            rename.Click += (s, e) => renameSelected();
            delete.Click += (s, e) => deleteSelected();
            help.Click += (s, e) => HeurekaHelp.ShowHelp(this, ResultType == ResultType.Optimization ? Resources.ResultListControl__helpPageOptRes : Resources.ResultListControl_helpPage);
            // Simulations are loaded on Load and not in the constructor, because the list depends
            // on the active project, read through the project service.
            Load += (s, e) => loadSimulations();
        }

        public ResultType ResultType
        {
            get { return _resultType; }
            set
            {
                _resultType = value;
                // In simulation mode the lower optimization pane is collapsed; ViewSimulation then
                // refills it or raises the event for the new mode.
                _split.Panel2Collapsed = value == ResultType.Simulation;
                _resultTypeComboBox.SelectedIndex = value == ResultType.Simulation ? 0 : 1;
                ViewSimulation();
            }
        }

        public SimulationType SimulationType
        {
            // The unboxing cast needs a selected item; the constructor selects Strategic, so one
            // is present unless a caller clears it.
            get { return (SimulationType)_simulationTypeComboBox.SelectedItem; }
            // Boxed enum values compare equal by value, so this finds the item added in the
            // constructor; the change then reloads simulations through the SelectedIndexChanged
            // handler.
            set { _simulationTypeComboBox.SelectedItem = value; }
        }

        public bool ShowResultTypes
        {
            get { return _resultTypeComboBox.Visible; }
            set { _resultTypeComboBox.Visible = value; }
        }

        public bool ShowSimulationTypeControl
        {
            get { return _simulationTypeComboBox.Visible; }
            set { _simulationTypeComboBox.Visible = value; }
        }

        public bool ShowToolbar
        {
            get { return _toolStrip.Visible; }
            set { _toolStrip.Visible = value; }
        }

        /// <summary>When set, only the simulations that hold this treatment unit are listed.</summary>
        public Guid? TreatmentUnitGuid { get; set; }

        /// <summary>
        /// Gives -1 when no simulation is chosen.
        /// </summary>
        public int SelectedSimulationIndex => _simulationList.SelectedIndex;

        /// <summary>
        /// Evaluated on every access, so each use sees the current active project. The value is
        /// null when there is no project service, no active project or no ResultConfiguration item.
        /// </summary>
        private static SimulationManager simulationManager =>
            (Service<IProjectService>.Get()?.ActiveProject?.GetItem(typeof(ResultConfiguration)) as ResultConfiguration)?.SimulationManager;

        /// <summary>The chosen results: the chosen simulation, or the chosen optimizations (a Monte Carlo run when one was picked).</summary>
        public List<IResultHeader> GetSelectedResults()
        {
            // The simulation list keeps ListBox's default single selection, so this list has at
            // most one entry.
            if (ResultType == ResultType.Simulation)
                return _simulationList.SelectedItems.OfType<IResultHeader>().ToList();
            if (_monteCarloChild != null)
                return new List<IResultHeader> { _monteCarloChild };
            return _resultList.SelectedItems.OfType<IResultHeader>().ToList();
        }

        /// <summary>Lists the chosen simulation's optimizations and raises ViewSelectedRow for the simulation itself.</summary>
        public void ViewSimulation()
        {
            // Clearing the picked run here means any change of simulation or result type drops a
            // run chosen earlier.
            _resultList.Items.Clear();
            _monteCarloChild = null;
            if (!(_simulationList.SelectedItem is Simulation simulation))
                return;
            if (ResultType == ResultType.Optimization)
                _resultList.Items.AddRange(simulation.GetOptimizations().Cast<object>().ToArray());
            else
                ViewSelectedRow?.Invoke(this, new ResultHeaderEventArgs(GetSelectedResults()));
        }

        /// <summary>Lets the user pick another run of the chosen Monte Carlo optimization and views it.</summary>
        public void ReopenMonteCarloSelector()
        {
            // Only the lower list is searched, and it is filled only in optimization mode, so in
            // simulation mode nothing is found and the method returns.
            var parent = _resultList.SelectedItems.OfType<IOptimization>().FirstOrDefault(o => o.MonteCarloType == MonteCarloType.MonteCarloHeader);
            if (parent == null || simulationManager == null)
                return;
            var runs = simulationManager.GetMonteCarloOptimizations(parent);
            using (var form = new HeurekaForm { Text = parent.DisplayName, Width = 300, Height = 400 })
            {
                var list = new ListBox { Dock = DockStyle.Fill, DisplayMember = nameof(IResultHeader.DisplayName) };
                list.Items.AddRange(runs.Cast<object>().ToArray());
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Closing the dialog, or pressing OK with no run chosen, returns without raising
                // the event and leaves any earlier pick unchanged.
                if (form.ShowDialog(this) != DialogResult.OK || !(list.SelectedItem is IOptimization run))
                    return;
                _monteCarloChild = run;
            }
            // Because _monteCarloChild is now set, GetSelectedResults returns a one-item list with
            // just the picked run.
            ViewSelectedRow?.Invoke(this, new ResultHeaderEventArgs(GetSelectedResults()));
        }

        private void loadSimulations()
        {
            // Both lists are emptied first, so when no manager is found they stay empty instead of
            // showing another project's results.
            _simulationList.Items.Clear();
            _resultList.Items.Clear();
            var manager = simulationManager;
            if (manager == null || _simulationTypeComboBox.SelectedItem == null)
                return;
            // Only Simulation headers are kept; with no TreatmentUnitGuid every simulation passes.
            // The query runs when ToArray enumerates it below.
            var simulations = manager.GetHeaders(SimulationType).OfType<Simulation>()
                .Where(s => !TreatmentUnitGuid.HasValue || s.GetTreatmentUnitGuids().Contains(TreatmentUnitGuid.Value));
            _simulationList.Items.AddRange(simulations.Cast<object>().ToArray());
        }

        private void viewSelected()
        {
            // Clearing an earlier pick makes View use the list selection rather than a run chosen
            // before.
            _monteCarloChild = null;
            var selected = GetSelectedResults();
            if (selected.Count == 0)
            {
                MessageBox.Show(this, Resources.ResultListControl_noResultSelected, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A lone Monte Carlo header opens the run selector instead of being viewed. When
            // several rows are chosen, headers are passed on unchanged.
            if (selected.Count == 1 && selected[0] is IOptimization optimization && optimization.MonteCarloType == MonteCarloType.MonteCarloHeader)
            {
                ReopenMonteCarloSelector();
                return;
            }
            ViewSelectedRow?.Invoke(this, new ResultHeaderEventArgs(selected));
        }

        private void renameSelected()
        {
            var selected = GetSelectedResults();
            // Renaming needs exactly one result; zero and several both get the same message.
            if (selected.Count != 1)
            {
                MessageBox.Show(this, Resources.ResultListControl_noResultSelected, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (var form = new HeurekaForm { Text = Resources.ResultListControl_RenameEnterNewName, Width = 360, Height = 110 })
            {
                var text = new TextBox { Dock = DockStyle.Top, Text = selected[0].Description };
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                // A simulation's Description is set directly. An optimization is renamed through
                // the manager, and nothing happens when there is no manager.
                if (selected[0] is Simulation simulation)
                    simulation.Description = text.Text;
                else
                    simulationManager?.UpdateOptimizationDescription(selected[0], text.Text);
            }
            // The lists are repainted rather than reloaded, so the current selection stays.
            _simulationList.Refresh();
            _resultList.Refresh();
        }

        private void deleteSelected()
        {
            var selected = GetSelectedResults();
            // With no result chosen or no manager, nothing is asked or deleted.
            if (selected.Count == 0 || simulationManager == null)
                return;
            if (MessageBox.Show(this, Resources.ResultListControl_deleteResult_, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // An exception stops the loop: results deleted before it stay deleted, and later ones
            // are not tried.
            try
            {
                foreach (var result in selected)
                {
                    if (result is Simulation)
                        simulationManager.DeleteResult(result);
                    else
                        simulationManager.DeleteOptimization(result);
                }
            }
            catch (Exception e)
            {
                // The message text follows the current result type, not the type of the item that
                // failed.
                MessageBox.Show(this, (ResultType == ResultType.Simulation ? Resources.ResultListControl_deleteSimulationFailed : Resources.ResultListControl_Optimization_remove_error)
                    + Environment.NewLine + e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The lists are reloaded after success or failure, so they show what remains.
            loadSimulations();
        }
    }
}
