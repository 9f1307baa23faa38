/*
 * Clears the storm configuration cache, updates the strategic simulation parameters with true, and
 * only then calls GrowToPeriodMidth, so the parameter update comes before the growth step.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class GrowToPeriodMidthCommand : TreatmentCommandBase
    {
        public GrowToPeriodMidthCommand(TreatmentManager treatmentManager, Control control) : base(treatmentManager, control)
        {
        }

        protected override void executeCommand()
        {
            StormConfigurationHandler.ClearCache();
            PeriodHandler.UpdateSimulationParametersStrategic(true);
            _treatmentManager.GrowToPeriodMidth();
        }
    }
}
