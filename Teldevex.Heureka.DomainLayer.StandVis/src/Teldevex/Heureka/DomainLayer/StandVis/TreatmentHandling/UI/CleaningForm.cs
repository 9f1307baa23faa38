/*
 * The stand viewer's cleaning dialog (the Hugin cleaning model): the number of stems left after the
 * cleaning, starting from the number the cleaning model recommends for the unit.
 */
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
    public class CleaningForm : SettingsCopyDialog<CleaningForm.Settings>
    {
        public class Settings
        {
            [Description("Stems per hectare left after the cleaning")]
            public double RecStem { get; set; }
        }

        public CleaningForm(TreatmentManager treatmentManager)
            : base(new Settings { RecStem = treatmentManager.GetRecStemForCleaning() }, "Cleaning")
        {
        }

        public double RecStem => Copy.RecStem;
    }
}
