/*
 * Declares a treatment command that hands its treatment manager and control to the shared command
 * base; its execute step has an empty body, so running it adds no work of its own.
 */
using System.Windows.Forms;

using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{   
    public class CleanCommand2 : TreatmentCommandBase
    {
        public CleanCommand2(TreatmentManager treatmentManager, System.Windows.Forms.Control control)
            : base(treatmentManager, control)
        {
        }        

        protected override void executeCommand()
        {
        }


    }
}
