/*
 * Returns the simulation to its first period by calling Back with 0, then updates the strategic
 * simulation parameters with false, as PreviousCommand does on reaching period 0.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class FirstPeriodCommand : TreatmentCommandBase
    {
        public FirstPeriodCommand(TreatmentManager treatmentManager, Control control) : base(treatmentManager, control)
        {
        }

        protected override void executeCommand()
        {
            _treatmentManager.Back(0);

            PeriodHandler.UpdateSimulationParametersStrategic(false);
        }
    }
}
