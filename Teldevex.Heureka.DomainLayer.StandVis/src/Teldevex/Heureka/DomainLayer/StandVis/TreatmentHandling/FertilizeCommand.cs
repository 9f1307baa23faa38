/*
 * Stand-view command whose only action, run by the base class's Do after its checks and pricelist
 * validation, is a fertilization through the shared treatment manager.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class FertilizeCommand : TreatmentCommandBase
    {
        StandVisControlTable _standConfig;

        public FertilizeCommand(TreatmentManager treatmentManager, StandVisControlTable standConfig, Control control) : base(treatmentManager, control)
        {
            _standConfig = standConfig;
        }

        protected override void executeCommand()
        {
            _treatmentManager.Fertilize();
        }
    }
}
