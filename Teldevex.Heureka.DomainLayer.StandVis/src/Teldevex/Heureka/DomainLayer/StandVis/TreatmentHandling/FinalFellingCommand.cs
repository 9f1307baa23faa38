/*
 * Runs a final felling chosen in a dialog, optionally followed by regeneration and growth to the
 * end. The final felling dialog supplies the felling type, the forest fuel choice, the tree
 * retention and the minimum diameter, and these go into a felling specification. Stump extraction
 * is requested whenever the control table's stump utilization is above zero. When regeneration is
 * enabled and the simulation can still move forward, a regeneration dialog decides the planting,
 * and after felling and planting the stand is grown period by period. Otherwise only the felling
 * is done.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class FinalFellingCommand : TreatmentCommandBase
    {
        TreatmentModelControlTable _treatmentModelControlTable;
        bool _extractForestFuel = true;
        bool _applyRegeneration = true;

        /// <summary>
        /// extractForestFuel only sets the dialog's initial choice; the specification takes
        /// whatever value the user leaves in the dialog.
        /// </summary>
        public FinalFellingCommand(TreatmentManager treatmentManager, TreatmentModelControlTable treatmentModelControlTable, bool extractForestFuel, Control control, bool applyRegeneration = true): base(treatmentManager, control)
        {
            _treatmentModelControlTable = treatmentModelControlTable;
            _extractForestFuel = extractForestFuel;
            _applyRegeneration = applyRegeneration;
        }

        protected override void executeCommand()
        {
            var fff = new FinalFellingForm(_treatmentModelControlTable, _treatmentManager.TreatmentUnit, _extractForestFuel);
            // Cancelling the felling dialog leaves the stand untouched.
            if (fff.ShowDialog() == DialogResult.OK)
            {
                var specification = new FinalFellingSpecification(fff.ExtractForestFuel, _treatmentModelControlTable.Utilization.Stump > 0);

                specification.TreeRetention = fff.TreeRetention;
                specification.MinDiameter = fff.MinDiameter;    // used if type of final felling = seed trees

                // The active project is needed to ask whether another period can still be
                // simulated.
                var project = Service<BaseLayer.Projects.IProjectService>.Get().ActiveProject;

                if (_applyRegeneration && _treatmentManager.ForwardPossible(project))
                {
                    // The chosen felling type is handed to the regeneration dialog.
                    var rf = new RegenerationForm(_treatmentManager.TreatmentUnit, fff.FinalFellingType);

                    // Felling only happens after the regeneration dialog is confirmed, so
                    // cancelling it here skips both the felling and the planting.
                    if (rf.ShowDialog() == DialogResult.OK)
                    {
                        if (fff.FinalFellingType == TypeOfFinalFelling.Ordinary)
                        {
                            _treatmentManager.DoFinalFelling(specification);
                        }
                        else
                        {
                            _treatmentManager.DoFinalFellingSeedTrees(specification);
                        }

                        // Planting uses every choice from the regeneration dialog, with breeding
                        // settings built from its breeding flag and breeding specification.
                        _treatmentManager.Plant(rf.NumberOfPlants, rf.RegenerationMethod, rf.SpeciesToPlant, rf.SoilPreparationTreatment, rf.PlantModel, rf.ClearcutRest, rf.SoilPreparationYear, new ProductionModel.BreedingSettings(rf.UseBreeding, rf.BreedingSpecification));

                        // Grows period by period to the end, but stops as soon as an established
                        // continuous cover forestry treatment (a selection felling) is found (Find returns -1 when none
                        // exists).
                        while (_treatmentManager.ForwardPossible(project))
                        {
                            if (_treatmentManager.TreatmentUnit.Treatments.Find(TreatmentType.Selection, false) != -1) break;
                            _treatmentManager.Grow(false);
                        }
                    }
                }
                else
                {
                    // Without regeneration, or when no further period can be simulated, only the
                    // felling of the chosen type is applied.
                    if (fff.FinalFellingType == TypeOfFinalFelling.Ordinary)
                    {
                        _treatmentManager.DoFinalFelling(specification);
                    }
                    else
                    {
                        _treatmentManager.DoFinalFellingSeedTrees(specification);
                    }
                }
            }
        }
    }
}
