/*
 * The map's second tool strip (new, written from its callers MapControlBase, MapControlSingle,
 * MapControlMultiple and OptimizationResultDetailsContainerControl, and from the
 * MapContentsToolStrip_ texts of the resources): which result the map shows (the type of
 * simulation and the simulation: the simulation controls) and which period, with buttons for the
 * first, previous, next and last period. ResultChanged and PeriodChanged tell the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class MapContentsToolStrip : ToolStrip
    {
        private readonly ToolStripComboBox _simulationTypeComboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ToolStripComboBox _resultComboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ToolStripButton _refreshButton = new ToolStripButton(Properties.Resources.refresh) { ToolTipText = Properties.Resources.MapContentsToolStrip_RefreshResults };
        private readonly ToolStripItem[] _simulationControls;
        private readonly ToolStripComboBox _periodComboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, ToolTipText = Properties.Resources.MapContentsToolStrip_SelectPeriod };
        private SimulationManager _simulationManager;
        private bool _updating;

        /// <summary>
        /// Raised when another result is chosen; Result holds it.
        /// </summary>
        public event EventHandler ResultChanged;

        /// <summary>
        /// Raised when another period is chosen; Period holds it.
        /// </summary>
        public event EventHandler PeriodChanged;

        public MapContentsToolStrip()
        {
            _simulationTypeComboBox.ToolTipText = Properties.Resources.MapContentsToolStrip_SelectTypeOfSimulation;
            _simulationTypeComboBox.Items.AddRange(new object[] { SimulationType.Strategic, SimulationType.Tactical });
            _simulationTypeComboBox.SelectedIndexChanged += (s, e) => refreshResults();
            _resultComboBox.ToolTipText = Properties.Resources.MapContentsToolStrip_ResultNumber;
            _resultComboBox.SelectedIndexChanged += (s, e) =>
            {
                if (!_updating)
                    SetResult(_resultComboBox.SelectedItem as IResultHeader);
            };
            _refreshButton.Click += (s, e) => refreshResults();
            _simulationControls = new ToolStripItem[]
            {
                new ToolStripLabel(Properties.Resources.MapContentsToolStrip_Result_types), _simulationTypeComboBox,
                new ToolStripLabel(Properties.Resources.MapContentsToolStrip_InitializeComponent_Result_), _resultComboBox, _refreshButton,
                new ToolStripSeparator()
            };
            Items.AddRange(_simulationControls);
            Items.Add(periodButton("|<", Properties.Resources.MapContentsToolStrip_ViewFirstPeriodInMap, () => 0));
            Items.Add(periodButton("<", Properties.Resources.MapContentsToolStrip_ViewPreviousPeriod, () => _periodComboBox.SelectedIndex - 1));
            _periodComboBox.SelectedIndexChanged += (s, e) =>
            {
                if (!_updating)
                    PeriodChanged?.Invoke(this, EventArgs.Empty);
            };
            Items.Add(_periodComboBox);
            Items.Add(periodButton(">", Properties.Resources.MapContentsToolStrip_ViewNextPeriod, () => _periodComboBox.SelectedIndex + 1));
            Items.Add(periodButton(">|", Properties.Resources.MapContentsToolStrip_ViewLastPeriod, () => _periodComboBox.Items.Count - 1));
        }

        private ToolStripButton periodButton(string text, string toolTip, Func<int> index)
        {
            var button = new ToolStripButton(text) { ToolTipText = toolTip };
            button.Click += (s, e) =>
            {
                int i = index();
                if (i >= 0 && i < _periodComboBox.Items.Count)
                    _periodComboBox.SelectedIndex = i;
            };
            return button;
        }

        /// <summary>
        /// The result shown, or null before one is chosen.
        /// </summary>
        public IResultHeader Result { get; private set; }

        /// <summary>
        /// The period shown; 0 (the initial state) until a result with later periods is chosen.
        /// </summary>
        public int Period => _periodComboBox.SelectedItem is int period ? period : 0;

        /// <summary>
        /// Write-only: shows or hides the type-of-simulation and simulation choice.
        /// </summary>
        public bool SimulationControlsVisible
        {
            set
            {
                foreach (ToolStripItem item in _simulationControls)
                    item.Visible = value;
            }
        }

        /// <summary>
        /// The simulations offered are the project's, of the chosen type.
        /// </summary>
        public void SetSimulationManager(SimulationManager simulationManager)
        {
            _simulationManager = simulationManager;
            if (_simulationTypeComboBox.SelectedIndex < 0)
                _simulationTypeComboBox.SelectedIndex = 0;
            else
                refreshResults();
        }

        /// <summary>
        /// Chooses the strategic or tactical simulation with the given guid (an optimization's own
        /// simulation); a guid the list does not hold leaves the choice as it was.
        /// </summary>
        public void SetSimulaton(bool strategic, Guid simulationGuid)
        {
            _simulationTypeComboBox.SelectedItem = strategic ? SimulationType.Strategic : SimulationType.Tactical;
            IResultHeader header = _resultComboBox.Items.OfType<IResultHeader>().FirstOrDefault(h => h.Guid == simulationGuid);
            if (header != null)
                _resultComboBox.SelectedItem = header;
        }

        /// <summary>
        /// Shows the result and offers its periods: only period 0 for an initial state, 0 to the
        /// last period of a simulation (an optimization's is that of its simulation).
        /// </summary>
        public void SetResult(IResultHeader result)
        {
            int period = Period;
            Result = result;
            Simulation simulation = result as Simulation ?? (result as IOptimization)?.Simulation;
            int lastPeriod = simulation != null ? simulation.GetLastPeriod() : 0;
            _updating = true;
            _periodComboBox.Items.Clear();
            for (int p = 0; p <= lastPeriod; p++)
                _periodComboBox.Items.Add(p);
            _periodComboBox.SelectedIndex = Math.Min(period, lastPeriod);
            if (_resultComboBox.Items.Contains(result))
                _resultComboBox.SelectedItem = result;
            _updating = false;
            ResultChanged?.Invoke(this, EventArgs.Empty);
        }

        private void refreshResults()
        {
            if (_simulationManager == null || !(_simulationTypeComboBox.SelectedItem is SimulationType simulationType))
                return;
            List<IResultHeader> headers = _simulationManager.GetHeaders(simulationType);
            _updating = true;
            _resultComboBox.Items.Clear();
            _resultComboBox.Items.AddRange(headers.Cast<object>().ToArray());
            _updating = false;
            if (headers.Count > 0)
                _resultComboBox.SelectedItem = headers.Contains(Result) ? Result : headers[headers.Count - 1];
        }
    }
}
