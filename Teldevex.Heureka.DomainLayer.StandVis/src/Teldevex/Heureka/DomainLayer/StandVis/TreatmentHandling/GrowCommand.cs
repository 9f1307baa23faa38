/*
 * Advances the simulation with one Grow call, passing the oneYear flag given to the constructor,
 * after clearing the storm configuration cache.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class GrowCommand : TreatmentCommandBase
    {
        private bool _oneYear;

        public GrowCommand(TreatmentManager treatmentManager, Control control, bool oneYear) : base(treatmentManager, control)
        {
            _oneYear = oneYear;
        }

        protected override void executeCommand()
        {
            // Step one period to the next
            StormConfigurationHandler.ClearCache();
            // The cache is cleared before growing, so this step does not reuse storm settings
            // cached earlier.
            _treatmentManager.Grow(_oneYear);
        }
    }
}
