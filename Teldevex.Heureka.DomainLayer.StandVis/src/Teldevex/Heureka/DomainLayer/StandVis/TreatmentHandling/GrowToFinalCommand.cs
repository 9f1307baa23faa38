/*
 * Grows the stand to the final period under a management system the user picks: unmanaged,
 * continuous cover with selection fellings, or even-aged with thinnings, final felling and
 * planting. All dialogs run in checkIfCommandShouldBeExecuted, which the base Do calls before
 * validating the pricelist. Their results are kept in fields and read by executeCommand, so
 * executeCommand depends on that earlier call. Settings are written into a clone of the project's
 * default control category, and this clone is passed to the growth calls.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class GrowToFinalCommand : TreatmentCommandBase
    {
        /// <summary>
        /// Management system chosen in the dialog; it selects the branch both in the check and in
        /// the execution.
        /// </summary>
        TreatmentManagement _managementSystem;
        /// <summary>
        /// Dialogs kept from the check step so executeCommand can read their settings; which of
        /// them are set depends on the chosen management system.
        /// </summary>
        ThinningForm tf;
        ThinningForm sf;
        FinalFellingForm ff;
        RegenerationForm plant;
        /// <summary>
        /// Clone of the default control category made in the check step; its control tables receive
        /// the dialog settings, and it is passed to the growth calls.
        /// </summary>
        ControlCategory ccTemp;

        public GrowToFinalCommand(TreatmentManager treatmentManager, Control control) : base(treatmentManager, control)
        {
        }

        /// <summary>
        /// Shows the dialogs in order and returns true only when each dialog the chosen system
        /// needs is confirmed; a false result makes Do skip the command.
        /// </summary>
        protected override bool checkIfCommandShouldBeExecuted()
        {
            ControlCategory ccDefault = ControlCategory.GetDefault(_treatmentManager.Project);
            ccTemp = (ControlCategory)ccDefault.Clone();
            TreatmentModelControlTable tmct = ccTemp.GetControlTable<TreatmentModelControlTable>();

            //Show form
            var managementForml = new TreatmentManagementForm();
            // The dialog opens with the management system stored in the cloned TPG control table.
            managementForml.ManagementSystem = ccTemp.GetControlTable<TpgControlTable>().ManagementSystem;

            if (managementForml.ShowDialog() == DialogResult.Cancel) return false;

            _managementSystem = managementForml.ManagementSystem;

            Configuration config = Configuration.Instance;
            switch (_managementSystem)
            {
                // Any system other than the three handled below cancels the command.
                default:
                    return false;
                case TreatmentManagement.Unmanaged:
                    return true;
                case TreatmentManagement.Continuous:
                    // The selection dialog is loaded from its own configuration store and saved
                    // back only on OK, so its last confirmed settings reappear the next time.
                    ConfigurationStore treatmentConfigStore = config.GetStore("GrowToFinalCommandSelection");
                    sf = ThinningForm.LoadThinningFormFromStore(
                        treatmentConfigStore, tmct,
                        TreatmentType.Selection, false);

                    DialogResult dr = sf.ShowDialog();
                    if (dr == DialogResult.OK) sf.SaveConfigToStore(treatmentConfigStore);

                    return dr == DialogResult.OK;
                case TreatmentManagement.EvenAged:
                    //Ask User for details
                    ConfigurationStore finalTreatmentConfigStore = config.GetStore("GrowToFinalCommandThinning");
                    tf = ThinningForm.LoadThinningFormFromStore(
                        finalTreatmentConfigStore, tmct,
                        TreatmentType.Thinning, true);

                    if (tf.ShowDialog() == DialogResult.OK)
                    {
                        tf.SaveConfigToStore(finalTreatmentConfigStore);

                        //Ask for final felling details
                        ff = new FinalFellingForm(ccDefault.GetControlTable<TreatmentModelControlTable>(),_treatmentManager.TreatmentUnit, true);

                        // For the even-aged system the thinning, final felling and regeneration
                        // dialogs must all be confirmed in turn; cancelling a later one returns
                        // false, although the thinning settings are already saved by then.
                        if (ff.ShowDialog() == DialogResult.OK)
                        {
                            //Ask for planting details
                            plant = new RegenerationForm(_treatmentManager.TreatmentUnit, ff.FinalFellingType);
                            if (plant.ShowDialog() == DialogResult.OK)
                                return true;
                        }
                    }

                    return false;
            }
        }

        /// <summary>
        /// Runs the chosen growth with the settings captured by checkIfCommandShouldBeExecuted; sf,
        /// tf, ff and plant are only set on the branches that use them.
        /// </summary>
        protected override void executeCommand()
        {
            Forest.TreatmentUnit tu = _treatmentManager.TreatmentUnit;                  // for creation of specification
            TreatmentUnitEngine tue = _treatmentManager.TreatmentUnitEngine;

            // Control tables are read from the clone, so form settings transferred into them reach
            // the growth calls through ccTemp.
            TreatmentModelControlTable tmct = ccTemp.GetControlTable<TreatmentModelControlTable>();
            TpgControlTable tpgct = ccTemp.GetControlTable<TpgControlTable>();
            switch (_managementSystem)
            {
                //Start simulation
                default:
                    return;
                case TreatmentManagement.Unmanaged:
                    _treatmentManager.GrowToFinalPeriod();
                    break;
                case TreatmentManagement.Continuous:
                    // The selection dialog's settings go into the selection felling configuration
                    // and the TPG table before the selection specification is built from the
                    // stand's selection guide.
                    if (tmct != null) sf.TransferSettings(tmct, tmct.ThinningConfigurationManager.SelectionFellingConfiguration);
                    if (tpgct != null) sf.TransferSettings(tpgct);

                    _treatmentManager.GrowToFinalPeriodWithContinuousTreatments(
                        ccTemp,
                        sf.GetSelectionSpecification(tu, tue.GetSelectionGuide(tu)));
                    break;
                case TreatmentManagement.EvenAged:
                    // Stump extraction is requested when the stump utilization in the cloned table
                    // is above zero, as in FinalFellingCommand.
                    FinalFellingSpecification ffSpec =
                        new FinalFellingSpecification(
                            ff.ExtractForestFuel,
                            tmct.Utilization.Stump > 0);
                    ffSpec.TreeRetention = ff.TreeRetention;
                    ffSpec.MinDiameter = ff.MinDiameter;    // used if type of final felling = seed trees

                    //Update control table with form settings
                    if (tmct != null) tf.TransferSettings(tmct, tmct.ThinningConfigurationManager.ThinningConfiguration);
                    if (tpgct != null) tf.TransferSettings(tpgct);

                    // The even-aged run gets the retention, the felling specification, a thinning
                    // specification from the stand's thinning guide and the planting choices;
                    // unlike PlantCommand, no soil preparation year is passed.
                    _treatmentManager.GrowToFinalPeriodWithEvenAgedTreatments(
                        ff.TreeRetention,
                        ffSpec,
                        ccTemp,
                        tf.GetThinningSpecification(tu,tue.GetThinningGuide(tu)),
                        plant.NumberOfPlants, plant.RegenerationMethod,
                        plant.SpeciesToPlant,
                        plant.SoilPreparationTreatment,
                        plant.PlantModel,
                        plant.ClearcutRest,
                        new BreedingSettings(plant.UseBreeding, plant.BreedingSpecification));
                    break;
            }
        }
    }
}
