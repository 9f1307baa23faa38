/*
 * Wraps a ForestDataChartControl as an initial-state chart and forwards each chart call to that
 * one control.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    class ForestDataChart : InitialStateChart
    {
        private readonly ForestDataChartControl _control;

        public ForestDataChart(InitialState state)
            : base(state)
        {
            _control = new ForestDataChartControl(state);
        }

        /// <summary>
        /// Serialization text goes only to the base class, and the control is built from the state
        /// alone. A call with just a state resolves to the one-parameter constructor, because C#
        /// prefers the overload that leaves no optional argument unfilled.
        /// </summary>
        public ForestDataChart(InitialState state, string serializationData = null)
            : base(state, serializationData)
        {
            _control = new ForestDataChartControl(state);
        }

        public void UpdateData()
        {
            _control.UpdateData();
        }

        public override Control GetChartControl()
        {
            return _control;
        }

        public override void SetInitialState(InitialState state)
        {
            _control.InitialState = state;
        }

        public override string GetSerializationData()
        {
            // Always empty, so none of this chart's own settings are saved.
            return string.Empty;
        }
    }
}
