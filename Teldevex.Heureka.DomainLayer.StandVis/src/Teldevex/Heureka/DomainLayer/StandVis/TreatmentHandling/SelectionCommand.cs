/*
 * Performs a selection felling on the current stand from a thinning dialog in selection mode. The
 * dialog is loaded from and saved to the SelectionCommand configuration store. Its settings are
 * copied into a clone of the default control category, and the selection specification comes from
 * the stand's selection guide. When the user relies on the guide and the guide finds no selection
 * applicable, a message is shown and nothing is felled.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class SelectionCommand: TreatmentCommandBase
    {
        public SelectionCommand(TreatmentManager treatmentManager, Control control): base(treatmentManager, control)
        {
        }

        protected override void executeCommand()
        {
            // The dialog's settings are written into this clone, which is then passed to
            // Selection.
            ControlCategory cc = (ControlCategory) ControlCategory.GetDefault(_treatmentManager.Project).Clone();

            TreatmentModelControlTable tmct =
                (TreatmentModelControlTable) cc.GetControlTable(typeof (TreatmentModelControlTable), true);
            TpgControlTable tpgct = cc.GetControlTable<TpgControlTable>();
            Configuration config = Configuration.Instance;

            ConfigurationStore treatmentConfigStore = config.GetStore("SelectionCommand");
            ThinningForm thinningForm = ThinningForm.LoadThinningFormFromStore(
                treatmentConfigStore, tmct,
                TreatmentType.Selection, false);

            //Show form
            //If selection out of guide, only continue if user gave a selection manually
            if (thinningForm.ShowDialog() == DialogResult.OK)
            {
                // Settings are saved on OK even when the guide check below then stops the
                // selection.
                thinningForm.SaveConfigToStore(treatmentConfigStore);

                TreatmentUnit tu = _treatmentManager.TreatmentUnit;
                SelectionGuide sc = _treatmentManager.TreatmentUnitEngine.GetSelectionGuide(tu);
                ThinningSpecification spec = thinningForm.GetSelectionSpecification(tu, sc);

                //Update control table with form settings
                thinningForm.TransferSettings(tmct, tmct.ThinningConfigurationManager.ThinningConfiguration);
                thinningForm.TransferSettings(tpgct);
                // The guide check only applies when the dialog's Use Guide option is on; with a
                // manual intensity the selection runs regardless of the guide.
                if (thinningForm.UseGuide && !sc.IsSelectionApplicable())
                {
                    MessageBox.Show("According to selection guide, no selection should be performed. To perform selection anyway, reopen thinning dialog, uncheck checkbox 'Use Guide' and give desired thinning intensity manually", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // The selection felling configuration takes the dialog's thinning model just
                // before the selection is run with the clone.
                tmct.ThinningConfigurationManager.SelectionFellingConfiguration.ThinningModel =
                    thinningForm.ThinningModel;

                _treatmentManager.Selection(cc, spec, false);
            }
        }
    }
}
