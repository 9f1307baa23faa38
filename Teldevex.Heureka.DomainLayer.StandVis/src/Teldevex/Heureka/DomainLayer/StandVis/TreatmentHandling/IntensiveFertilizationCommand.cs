/*
 * Command that, once the base Do has passed its checks, calls the treatment manager's intensive
 * fertilization with no user dialog.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class IntensiveFertilizationCommand : TreatmentCommandBase
    {
        public IntensiveFertilizationCommand(TreatmentManager treatmentManager, Control control) : base(treatmentManager, control)
        {
        }

        protected override void executeCommand()
        {
            _treatmentManager.FertilizeIntensive();
        }
    }
}
