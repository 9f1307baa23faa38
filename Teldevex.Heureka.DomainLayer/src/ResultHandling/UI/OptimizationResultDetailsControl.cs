/*
 * The details page of the optimization results: the chosen optimization's own figures (model,
 * status, objective value, net present value, gap, size and solution time) and, for one result
 * variable at a time, its chosen alternatives' values per period, one row per treatment unit and
 * alternative (OptimizationReader.GetPivotedDataTable). Fed by the result list's ViewSelectedRow;
 * a Monte Carlo optimization can ask for another run (ChangeSimulationRequested).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    /// <summary>
    /// Shows one optimization's own properties in a property grid and, for a chosen numeric result
    /// variable, a pivoted table of its values per planning period. Both public handlers go through
    /// show, which resets the grid, the variable list and the run button, then refills the list
    /// from the simulation's result types. Choosing a variable runs fillColumnResults, which reads
    /// through the optimization's result reader. _optimization is the state these methods share.
    /// The run button only raises ChangeSimulationRequested and leaves the choice of run to the
    /// subscriber.
    /// </summary>
    public class OptimizationResultDetailsControl : UserControl
    {
        private readonly PropertyGrid _detailsGrid = new PropertyGrid { Dock = DockStyle.Top, Height = 220, ToolbarVisible = false, HelpVisible = false };
        private readonly ComboBox _propertyComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DataGridView _resultGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private readonly Button _changeRunButton = new Button { Text = "Monte Carlo run...", Dock = DockStyle.Top, Visible = false };
        /// <summary>
        /// The optimization on display, or null when the page is empty; fillColumnResults and
        /// OptimizationsDeleted both depend on it.
        /// </summary>
        private IOptimization _optimization;

        public event EventHandler<EventArgs> ChangeSimulationRequested;

        public OptimizationResultDetailsControl()
        {
            // The Fill grid is added first, so it is docked last and takes the space that is left.
            // The Top controls stack above it, and the last one added, the details grid, sits at
            // the very top.
            Controls.Add(_resultGrid);
            Controls.Add(_propertyComboBox);
            Controls.Add(_changeRunButton);
            Controls.Add(_detailsGrid);
            // The items are PropertyInfo objects, so each one is listed by its Name.
            _propertyComboBox.DisplayMember = nameof(PropertyInfo.Name);
            _propertyComboBox.SelectedIndexChanged += (s, e) => fillColumnResults();
            _changeRunButton.Click += (s, e) => ChangeSimulationRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the one optimization of the result list's choice.</summary>
        public void OptimizationChanged(object sender, ResultListControl.ResultHeaderEventArgs e)
        {
            // Headers that are not optimizations are dropped. With none left, show(null) empties
            // the page.
            var optimizations = e.ResultHeaders.OfType<IOptimization>().ToList();
            if (optimizations.Count > 1)
            {
                // With more than one optimization, the page keeps whatever it showed before.
                MessageBox.Show(this, Resources.OptimizationResultDetailsControl_OptimizationChanged_Only_results_from_one_optimization_can_be_displayed_at_the_same_time,
                    Resources.OptimizationResultDetailsControl_OptimizationChanged_Optimization_Results, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            show(optimizations.FirstOrDefault());
        }

        /// <summary>Clears the page when the optimization shown was deleted.</summary>
        public void OptimizationsDeleted(object sender, EventArgs<List<Guid>> e)
        {
            if (_optimization != null && e.Argument.Contains(_optimization.Guid))
                show(null);
        }

        /// <summary>
        /// Properties without a Browsable attribute are listed, since the null-conditional yields
        /// null, which is not false. Only double, float and int properties qualify; a string
        /// property, for example, is skipped.
        /// </summary>
        private void show(IOptimization optimization)
        {
            // Everything is reset before the null check, so a null or simulation-less optimization
            // leaves an empty page.
            _optimization = optimization;
            _detailsGrid.SelectedObject = optimization;
            _resultGrid.DataSource = null;
            _propertyComboBox.Items.Clear();
            _changeRunButton.Visible = optimization != null && optimization.MonteCarloType != MonteCarloType.RegularSimulation;
            if (optimization?.Simulation == null)
                return;
            // The numeric, browsable variables of the result types the simulation kept.
            foreach (var type in optimization.Simulation.ResultTypes)
                foreach (var property in type.GetProperties())
                    if (property.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false &&
                        (property.PropertyType == typeof(double) || property.PropertyType == typeof(float) || property.PropertyType == typeof(int)))
                        _propertyComboBox.Items.Add(property);
        }

        private void fillColumnResults()
        {
            // Returns when nothing is selected, as after the list is cleared in show.
            if (!(_propertyComboBox.SelectedItem is PropertyInfo property) || _optimization == null)
                return;
            // HabitatData is matched by its class name alone.
            if (property.DeclaringType?.Name == "HabitatData")
            {
                MessageBox.Show(this, Resources.OptimizationResultDetailsControl_fillColumnResults_We_can_t_pivot_HabitatData,
                    Resources.OptimizationResultDetailsControl_fillColumnResults_Pivot_failure, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                // If the reader is not an OptimizationReader, the cast throws, and the catch below
                // shows the error as a warning.
                var reader = (OptimizationReader)_optimization.GetResultReader();
                reader.AddProperty(property, new List<SpeciesGroupCode>(), TreatmentUnitResultType.Before);
                // The number of planning periods is passed to the pivot; its out value is
                // discarded.
                _resultGrid.DataSource = reader.GetPivotedDataTable(_optimization.Simulation.NoOfPlanningPeriods, out _);
            }
            catch (Exception ex)
            {
                // Any failure shows its message, and the grid keeps the table it had before.
                MessageBox.Show(this, ex.Message, Resources.OptimizationResultDetailsControl_fillColumnResults_Pivot_failure, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
