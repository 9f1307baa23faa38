/*
 * Wraps a CustomizableGraphControl as an initial-state chart and forwards every chart operation to
 * that single control, which the constructor creates. Serialization text passed in, or null for a
 * new chart, goes to the control. GetSerializationData returns the control's own text for saving.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    class CustomizableGraphChart : InitialStateChart
    {
        private readonly CustomizableGraphControl _control;

        public CustomizableGraphChart(InitialState state)
            : base(state)
        {
            _control = new CustomizableGraphControl(state, null);
        }

        public CustomizableGraphChart(InitialState state, string serializationData)
            : base(state)
        {
            _control = new CustomizableGraphControl(state, serializationData);
        }

        public override Control GetChartControl()
        {
            return _control;
        }

        public bool Enabled
        {
            get
            {
                return _control.Enabled;
            }
            set
            {
                _control.Enabled = value;
                // Enabling the chart redraws the graph immediately, except while the control
                // reports that an update is already running, so two refreshes never overlap.
                if (_control.Enabled && !_control.UpdatingGraph)
                {
                    _control.RefreshGraph();
                }
            }
        }

        public override string GetSerializationData()
        {
            return _control.GetSerializationData();
        }

        public override void SetInitialState(InitialState state)
        {
            _control.InitialState = state;
        }

        public override string ToString()
        {
            // The y-axis label serves as the chart's text whenever the chart is converted to a
            // string.
            return _control.YAxisLabel;
        }
    }
}
