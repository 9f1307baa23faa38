/*
 * The forest data overview: the initial state of an analysis area (or of a simulation's treatment
 * units) as charts side by side, the summary values first and then class distributions.
 * AddGraph adds a distribution chart, ShowDiagramTree shows or hides the list of charts (a chart
 * unchecked there is hidden), and the age and site index class dialogs set the class width of
 * the distributions drawn over age or site index classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ForestDataOverviewControl : UserControl
    {
        private readonly InitialState _state;
        private readonly List<InitialStateChart> _charts = new List<InitialStateChart>();
        private readonly FlowLayoutPanel _chartPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
        private readonly CheckedListBox _diagramTree = new CheckedListBox { Dock = DockStyle.Left, Width = 200, CheckOnClick = true, Visible = false };

        public ForestDataOverviewControl(InitialStateManager initialStateManager)
            : this(initialStateManager.InitialStateSimulation())
        {
        }

        /// <summary>The initial state of the simulation's treatment units.</summary>
        public ForestDataOverviewControl(ISimulation simulation)
            : this(new InitialState(Service<InitialStateManager>.Get(), ((Simulation)simulation).GetTreatmentUnitGuids()))
        {
        }

        private ForestDataOverviewControl(InitialState state)
        {
            _state = state;
            Controls.Add(_chartPanel);
            Controls.Add(_diagramTree);
            _diagramTree.ItemCheck += (s, e) => _charts[e.Index].GetChartControl().Visible = e.NewValue == CheckState.Checked;
            addChart(new ForestDataChart(state));
            addChart(new CustomizableGraphChart(state));
        }

        public void AddGraph()
        {
            addChart(new CustomizableGraphChart(_state));
        }

        public void ShowDiagramTree()
        {
            _diagramTree.Visible = !_diagramTree.Visible;
        }

        public void ShowConfigureAgeClassDialog()
        {
            configureClasses<CustomizableGraphCalculator.AgeClass>(Resources.AgeClass_Name);
        }

        public void ShowConfigureSIClassDialog()
        {
            configureClasses<CustomizableGraphCalculator.SIClass>(Resources.SIClass_Name);
        }

        private void addChart(InitialStateChart chart)
        {
            var control = chart.GetChartControl();
            control.Width = 420;
            control.Height = 320;
            _charts.Add(chart);
            _chartPanel.Controls.Add(control);
            _diagramTree.Items.Add(chart, true);
            // A graph draws only once enabled (which also shows it), as a checked chart is; the forest
            // data table reads the initial state now (later on each change of it).
            if (chart is CustomizableGraphChart graph)
                graph.Enabled = true;
            else if (chart is ForestDataChart forestData)
                forestData.UpdateData();
        }

        /// <summary>Asks for the first class, the number of classes and the class width, and redraws the charts over T's classes.</summary>
        private void configureClasses<T>(string title) where T : XAxisClassTemplate, new()
        {
            var template = new T();
            var minValue = new NumericUpDown { Maximum = 10000, Value = template.DefaultMinValue, Dock = DockStyle.Top };
            var numClasses = new NumericUpDown { Minimum = 1, Maximum = 100, Value = template.DefaultNumClasses, Dock = DockStyle.Top };
            var classWidth = new NumericUpDown { Minimum = 1, Maximum = 1000, Value = template.DefaultClassWidth, Dock = DockStyle.Top };
            using (var form = new HeurekaForm { Text = title, Width = 260, Height = 200 })
            {
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(classWidth);
                form.Controls.Add(new Label { Text = "Class width", Dock = DockStyle.Top });
                form.Controls.Add(numClasses);
                form.Controls.Add(new Label { Text = "Number of classes", Dock = DockStyle.Top });
                form.Controls.Add(minValue);
                form.Controls.Add(new Label { Text = "First class", Dock = DockStyle.Top });
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            var settings = new ClassWidthSettings((int)minValue.Value, (int)numClasses.Value, (int)classWidth.Value);
            foreach (var graph in _charts.Select(c => c.GetChartControl()).OfType<CustomizableGraphControl>().Where(g => g.XAxisClass is T))
                graph.SetClassDefinition(settings);
        }
    }
}
