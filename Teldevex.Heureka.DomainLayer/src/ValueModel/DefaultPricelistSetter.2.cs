using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public static class DefaultPricelistSetter
    {
        /// <summary>
        /// Checkes the control table of all controlcategories in the active project for null
        /// pricelist settings.
        /// </summary>
        /// <param name="invalidCategories">If any control table has not the pricelists
        /// set, then this array contains those categories.</param>
        /// <returns>True, if there were no null pricelists found.</returns>
        public static bool ControlTablesHavePricelistsSet(out ControlCategory[] invalidCategories)
        {
            // No active project, or one without control categories, counts as valid, with an empty
            // invalid list.
            var activeProject = Service<IProjectService>.Get().ActiveProject;
            invalidCategories = new ControlCategory[0];
            if (activeProject == null)
                return true;
            var ccs = activeProject.GetItems(typeof(ControlCategory)).OfType<ControlCategory>().ToList();
            if (ccs.Count == 0)
                return true;

            List<ControlCategory> invalidCCs = new List<ControlCategory>();
            foreach (var cc in ccs)
            {
                CostControlTable table = cc.GetControlTable<CostControlTable>();
                // Categories without a cost control table are skipped rather than reported.
                if (table != null && !table.PricelistSettings.HasPricelist())
                {
                    invalidCCs.Add(cc);
                }
            }
            invalidCategories = invalidCCs.ToArray();
            return invalidCCs.Count == 0;
        }

        /// <summary>
        /// Ask the user if he want to have the default pricelist to be set for all
        /// pricelist settings for control tables that miss this setting.
        /// </summary>
        /// <param name="invalidCCs">Control categories where some pricelist setting is missing.</param>
        /// <returns>True if the user cancels the prompt, otherwise false.</returns>
        public static bool PromptUserToSetDefaultPricelists(ControlCategory[] invalidCCs)
        {
            // The category names are listed one per line in the message.
            DialogResult result = MessageBox.Show(string.Format(Resources.DefaultPricelistSetter_Invalid_pricelists,
                    string.Join("\r\n", invalidCCs.Select(cc => cc.Name))),
                Resources.DefaultPricelistSetter_Invalid_pricelist_settings,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
            // Yes fills in defaults and goes on, No goes on without changes, and only Cancel
            // returns true so the caller can stop.
            if (result == DialogResult.Yes)
            {
                setNullPricelistsToDefault(invalidCCs);
                return false;
            }
            else if (result == DialogResult.Cancel)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the control table has any null pricelist, set these to a default pricelist.
        /// </summary>
        private static void setNullPricelistsToDefault(IEnumerable<ControlCategory> invalidCCs)
        {
            var activeProject = Service<IProjectService>.Get().ActiveProject;
            if (activeProject == null)
                return;
            var pricelists = activeProject.GetItems(typeof(Pricelist)).OfType<Pricelist>().ToList();
            // If the project has no price lists, nothing is set and the categories stay invalid
            // without any further message.
            if (!pricelists.Any())
                return;
            // The default is simply the first price list the project returns.
            Pricelist firstPriceList = pricelists[0];
            foreach (var controlCategory in invalidCCs)
            {
                CostControlTable table = controlCategory.GetControlTable<CostControlTable>();
                if (table != null)
                {
                    // Only empty slots are filled, so price lists already chosen are kept.
                    if (table.PricelistFinalFelling == null)
                        table.PricelistFinalFelling = firstPriceList;
                    if (table.PricelistOrdinaryYoungStand == null)
                        table.PricelistOrdinaryYoungStand = firstPriceList;
                    if (table.PricelistOtherThinnings == null)
                        table.PricelistOtherThinnings = firstPriceList;
                }
            }
        }

    }
}
