/*
 * Performs a thinning on the current stand from the thinning dialog. The dialog starts with the
 * forest fuel choice given to the constructor and is loaded from and saved to the ThinCommand
 * configuration store. Its settings are copied into a clone of the default control category, which
 * is then passed to Thin. With the guide in use, a thinning guide status other than OK shows the
 * guide's message and stops; without the guide, the decision level is set to stand level.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis.Properties;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class ThinCommand : TreatmentCommandBase
    {
        bool _forestFuelDuringThinning;

        public ThinCommand(bool extractForestFuelDuringThinning, TreatmentManager treatmentManager, Control control) : base(treatmentManager, control)
        {
            _forestFuelDuringThinning = extractForestFuelDuringThinning;
        }

        protected override void executeCommand()
        {
            ControlCategory cc = (ControlCategory)ControlCategory.GetDefault(_treatmentManager.Project).Clone();

            TreatmentModelControlTable tmct =
                (TreatmentModelControlTable)cc.GetControlTable(typeof(TreatmentModelControlTable), true);
            TpgControlTable tpgct = cc.GetControlTable<TpgControlTable>();
            Configuration config = Configuration.Instance;

            ConfigurationStore threatmentConfigStore = config.GetStore("ThinCommand");
            ThinningForm thinningForm = ThinningForm.LoadThinningFormFromStore(
                threatmentConfigStore, tmct,
                TreatmentType.Thinning, false);

            // The constructor's flag overrides whatever forest fuel choice was loaded from the
            // store.
            thinningForm.ExtractForestFuel = _forestFuelDuringThinning;

            if (thinningForm.ShowDialog() == DialogResult.OK)
            {
                // Saved on OK and before the guide check, so the settings persist even if no
                // thinning follows.
                thinningForm.SaveConfigToStore(threatmentConfigStore);

                TreatmentUnit tu = _treatmentManager.TreatmentUnit;
                IThinningGuide tg = _treatmentManager.TreatmentUnitEngine.GetThinningGuide(tu);
                // The specification is built from the dialog and the thinning guide for this
                // treatment unit; the same guide is queried again below.
                ThinningSpecification spec = thinningForm.GetThinningSpecification(tu, tg);

                //Update control table with form settings
                thinningForm.TransferSettings(tmct, tmct.ThinningConfigurationManager.ThinningConfiguration);
                thinningForm.TransferSettings(tpgct);
                if (thinningForm.UseGuide)
                {
                    var thinPossible = tg.IsThinningApplicable();
                    // Any status except OK cancels the thinning; the guide supplies a message text
                    // for that status, which is formatted into the resource message.
                    if (thinPossible != ThinningGuideStatus.OK)
                    {
                        MessageBox.Show(string.Format(Resources.ThinCommand_executeCommand_msgNoThinning, tg.GetThinningGuideMessage(thinPossible)),
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
                else
                    tmct.ThinningDecisionLevel = ThinningDecisionType.StandLevel; // the user's intensity, for the whole stand

                // The thinning configuration takes the dialog's thinning model last, right before
                // Thin receives the clone.
                tmct.ThinningConfigurationManager.ThinningConfiguration.ThinningModel = thinningForm.ThinningModel;

                _treatmentManager.Thin(cc, spec, false);
            }
        }
    }
}
