/*
 * Asks the user for a cleaning target, checks whether the treatment unit qualifies for cleaning,
 * and then either cleans it or explains why it was not cleaned. The dialog shown depends on the
 * cleaning model type, but both paths yield one stems-after-cleaning value. CleaningSimulator
 * judges that value against the engine's cleaning limits and returns a flag set. Cancelling a
 * dialog, or answering No to the plot warning, returns with nothing changed.
 */
using System;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class CleanCommand : TreatmentCommandBase
    {
        public CleanCommand(TreatmentManager treatmentManager, System.Windows.Forms.Control control)
            : base(treatmentManager, control)
        {
        }

        protected override void executeCommand()
        {
            // Works on a clone, so the dialog's changes never reach the project's default
            // configuration.
            ControlCategory cat = (ControlCategory)ControlCategory.GetDefault(_treatmentManager.Project, ControlCategoryType.ControlCategory).Clone();
            TreatmentModelControlTable ct = (TreatmentModelControlTable)cat.GetControlTable(typeof(TreatmentModelControlTable), true);

            double stemAfterCleaning;

            // Heureka cleaning edits the cloned configuration in its own form; any other model
            // type uses the simpler CleaningForm, which returns the target directly.
            if (ct.CleaningModelType == CleaningModelType.HeurekaCleaning)
            {
                // Clears the species settings before the dialog opens, so it starts from the
                // default settings only.
                ct.HeurekaCleaningConfiguration.ClearSpeciesConfiguration();
                HeurekaCleaningForm heurekaCleaningForm = new HeurekaCleaningForm(ct.HeurekaCleaningConfiguration);

                if (heurekaCleaningForm.ShowDialog() != DialogResult.OK) return;
                // The edited configuration is stored on the clone, so the later Clean call uses
                // it.
                ct.HeurekaCleaningConfiguration = heurekaCleaningForm.CleaningConfiguration;

                // With automatic stem numbers the manager's recommended count is the target;
                // otherwise the count typed into the dialog is used.
                stemAfterCleaning = ct.HeurekaCleaningConfiguration.DefaultCleaningConfiguration.AutomaticNumberOfStems ?
                    _treatmentManager.GetRecStemForCleaning() :
                    ct.HeurekaCleaningConfiguration.DefaultCleaningConfiguration.StemsAfterCleaning;
            }
            else
            {
                CleaningForm form = new CleaningForm(_treatmentManager);
                if (form.ShowDialog() != DialogResult.OK) return;
                stemAfterCleaning = form.RecStem;
            }
            
            // The limits come from the engine's configuration, not from the cloned category the
            // dialog edited.
            PlanVisTreatmentControlTable engineConfig = (PlanVisTreatmentControlTable)_treatmentManager.TreatmentUnitEngine.Configuration;

            TreatmentUnit tu = _treatmentManager.TreatmentUnit;
            // The result is a flag set, so the checks below test single bits with & rather than
            // comparing for equality.
            CleaningGuideStatus status = CleaningSimulator.GetCleaningApplicabilityStatus(tu, stemAfterCleaning, engineConfig.MinStemsCleaned,
                engineConfig.MeanHeightCleaning, engineConfig.MinPropThinnablePlots);

            // A unit counts toward the number of plots that can be cleaned only when it has
            // saplings. A warning is shown if some units have none.
            if ((status & CleaningGuideStatus.OK) > 0)
            {
                int notClean = 0;
                foreach (PredictionUnit pu in tu.PredictionUnits)
                {
                    if (pu.Trees.SaplingsOnly.Count > 0)
                        notClean++;
                }

                // The warning shows only when at least one prediction unit has no saplings.
                if (tu.PredictionUnits.Count != notClean)
                {
                    status |= CleaningGuideStatus.NotEnoughPlots;
                    // Yes falls through to cleaning anyway; No returns without cleaning.
                    if (System.Windows.Forms.MessageBox.Show(string.Format(
                        "Only {0} out of {1} plots can be cleaned, the other plot(s) do(es) not meet cleaning criteria. The number of stems after cleaning will probably not match the given target.\r\n\r\nContinue anyway? If NO, you can step to next period and try again.",
                        notClean, tu.PredictionUnits.Count), System.Windows.Forms.Application.ProductName, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Asterisk) == DialogResult.No)
                        return;
                }

                // The clone is passed so the cleaning runs with the settings chosen in the dialog.
                _treatmentManager.Clean(cat, stemAfterCleaning);
            }
            else
            {
                // The flag is set here only to choose which of the two messages is shown.
                if (_treatmentManager.TreatmentUnit.Before.NoOfStems - stemAfterCleaning < engineConfig.MinStemsCleaned)
                    status |= CleaningGuideStatus.NotEnoughStems;

                // For example, 3000 stems before, a target of 2000 and a minimum of 1500 leaves
                // 1000 stems cleaned, below 1500, so the minimum-stems message is shown; otherwise
                // the message lists the raw status flags.
                System.Windows.Forms.MessageBox.Show((status & CleaningGuideStatus.NotEnoughStems) > 0 ? "Cleaning was not simulated, since number of stems cleaned is less than minimum required (see 'Min Stems Cleaned' in Cleaning Settings in control table Treatment Model)" : string.Format("Cleaning was not simulated, since the treatment unit does not fulfill the requirements for cleaning (see Cleaning Settings in controltable Treatment Model),code = {0}", status),
                    System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
