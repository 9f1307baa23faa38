/*
 * The stand viewer's cleaning dialog (the Heureka cleaning model): the treatment model's cleaning
 * configuration dialog, whose edited configuration is handed back.
 */
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
    public class HeurekaCleaningForm : HeurekaCleaningConfigurationDialog
    {
        public HeurekaCleaningForm(HeurekaCleaningConfigurationDictionary configuration)
            : base(configuration.Clone())
        {
        }

        public HeurekaCleaningConfigurationDictionary CleaningConfiguration => Copy;
    }
}
