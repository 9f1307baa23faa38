/*
 * Makes price lists ready for a simulation: one list, or (null) every price list of the active
 * project. A list that is not valid is named to the user with what is wrong and is not
 * calculated; a valid list whose bucking table is missing or older than its prices is calculated,
 * shown in a progress dialog. Afterwards the callers read IsValid and IsPricelistCalculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public class ValidatePricelistCommand : CommandBase
    {
        private readonly Pricelist _pricelist;

        public ValidatePricelistCommand(Pricelist pricelist)
        {
            _pricelist = pricelist;
        }

        public override void Do()
        {
            List<Pricelist> pricelists = _pricelist != null ? new List<Pricelist> { _pricelist } : Pricelist.GetProjectPricelists();

            List<Pricelist> invalid = pricelists.Where(p => !p.IsValid).ToList();
            if (invalid.Count > 0)
            {
                string text = string.Join(Environment.NewLine, invalid.Select(p => p.Name + ": " + string.Join(", ", p.ValidationErrors)));
                MessageBox.Show(text, Resources.ProjectPricelistsEditorDialog_Invalid_Values, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            List<Pricelist> uncalculated = pricelists.Where(p => p.IsValid && !p.IsPricelistCalculated()).ToList();
            if (uncalculated.Count == 0)
                return;

            string status = uncalculated.Count == 1
                ? Resources.ValidatePricelistCommand_Pricelist_will_be_calculated
                : string.Format("{0} {1} {2}", uncalculated.Count, Resources.ValidatePricelistCommand_Pricelist_plural, Resources.ValidatePricelistCommand_will_be_calculated);
            using (ProgressForm progressForm = new ProgressForm())
            {
                progressForm.InitProgress(uncalculated.Count);
                progressForm.Show();
                progressForm.changeStatus(status);
                foreach (Pricelist pricelist in uncalculated)
                {
                    pricelist.Calculate();
                    progressForm.IncreaseProgress();
                }
            }
        }
    }
}
