/*
 * Plants the current treatment unit using choices from a regeneration dialog opened with no final
 * felling type, and passes every choice to the treatment manager, including the soil preparation
 * year and the breeding settings.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class PlantCommand : TreatmentCommandBase
    {
        public PlantCommand(TreatmentManager treatmentManager, Control control) : base(treatmentManager, control)
        {
        }

        protected override void executeCommand()
        {
            // The using statement disposes the dialog whether the user plants or cancels;
            // cancelling plants nothing.
            using (RegenerationForm regForm = new RegenerationForm(_treatmentManager.TreatmentUnit, null))
            if (regForm.ShowDialog() == DialogResult.OK)
            {
                _treatmentManager.Plant(
                    regForm.NumberOfPlants,
                    regForm.RegenerationMethod,
                    regForm.SpeciesToPlant,
                    regForm.SoilPreparationTreatment,
                    regForm.PlantModel,
                    regForm.ClearcutRest,
                    regForm.SoilPreparationYear,
                    new BreedingSettings(regForm.UseBreeding, regForm.BreedingSpecification));
            }
        }
    }
}
