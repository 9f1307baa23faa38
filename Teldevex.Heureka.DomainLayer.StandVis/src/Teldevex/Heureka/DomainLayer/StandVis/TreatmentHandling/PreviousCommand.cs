/*
 * Calls Back with null on the treatment manager and, only when the unit then stands at period 0,
 * updates the strategic simulation parameters with false, matching FirstPeriodCommand.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class PreviousCommand : TreatmentCommandBase
    {
        public PreviousCommand(TreatmentManager treatmentManager, Control control) : base(treatmentManager, control)
        {
        }

        protected override void executeCommand()
        {
            _treatmentManager.Back(null);

            if (_treatmentManager.TreatmentUnit.CurrentPeriod == 0) PeriodHandler.UpdateSimulationParametersStrategic(false);
        }
    }
}
