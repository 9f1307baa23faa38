/*
 * Checks whether each control category's cost control table in the active project has a price
 * list, and lets the user fill any gaps. ControlTablesHavePricelistsSet collects the categories
 * lacking one, and PromptUserToSetDefaultPricelists takes that array, shows a Yes/No/Cancel
 * warning and, on Yes, calls setNullPricelistsToDefault. Each method looks up the active project
 * on its own, so the check and the fill should run while the same project is open.
 */
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ValueModel;

public static class DefaultPricelistSetter
{
    /// <summary>
    /// Returns true when there is nothing to fix: no active project, no categories, or every cost
    /// control table reports a price list. Categories without a cost control table are skipped
    /// rather than reported.
    /// </summary>
    public static bool ControlTablesHavePricelistsSet(out ProjectHandling.ControlCategory[] invalidCategories)
    {
        var project = Service<IProjectService>.Get().ActiveProject;
        invalidCategories = [];
        if (project == null)
            return true;

        var ccs = project.GetItems(typeof(ProjectHandling.ControlCategory)).OfType<ProjectHandling.ControlCategory>().ToList();
        if (ccs.Count == 0)
            return true;

        var invalidICCs = new List<ProjectHandling.ControlCategory>();
        foreach (var cc in ccs)
        {
            var cct = cc.GetControlTable<CostControlTable>();
            if (cct != null && !cct.PricelistSettings.HasPricelist())
                invalidICCs.Add(cc);
        }

        invalidCategories = invalidICCs.ToArray();
        return invalidICCs.Count == 0;
    }

    /// <summary>
    /// Returns true only when the user picks Cancel. Yes fills the gaps and then returns false, and
    /// No returns false without changing anything.
    /// </summary>
    public static bool PromptUserToSetDefaultPricelists(ProjectHandling.ControlCategory[] invalidCCs)
    {
        var result = MessageBox.Show(string.Format(Resources.DefaultPricelistSetter_Invalid_pricelists, string.Join("\r\n", invalidCCs.Select(cc => cc.Name))), Resources.DefaultPricelistSetter_Invalid_pricelist_settings, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
        if (result == DialogResult.Yes)
        {
            setNullPricelistsToDefault(invalidCCs);
            return false;
        } else
            return result == DialogResult.Cancel;
    }

    private static void setNullPricelistsToDefault(IEnumerable<ProjectHandling.ControlCategory> invalidCCs)
    {
        var project = Service<IProjectService>.Get().ActiveProject;
        if (project == null)
            return;


        var pricelists = project.GetItems(typeof(Pricelist)).OfType<Pricelist>().ToList();
        // With no price lists in the project, every category stays unchanged.
        if (!pricelists.Any()) return;
        var first = pricelists[0];
        foreach (var cc in invalidCCs)
        {
            var cct = cc.GetControlTable<CostControlTable>();
            if (cct != null)
            {
                // Only empty slots are filled, so existing choices are kept. For example, a table
                // with only PricelistFinalFelling set gets the first price list for the other two
                // slots.
                if (cct.PricelistFinalFelling == null) cct.PricelistFinalFelling = first;
                if (cct.PricelistOrdinaryYoungStand == null) cct.PricelistOrdinaryYoungStand = first;
                if (cct.PricelistOtherThinnings == null) cct.PricelistOtherThinnings = first;
            }
        }
    }
}
