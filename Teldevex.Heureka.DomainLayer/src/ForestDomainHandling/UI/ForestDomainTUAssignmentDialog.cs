/*
 * Builds a read-only grid with one column per domain and one row per treatment unit per domain,
 * marking with X the domain that row came from, then widens the window to fit the columns. Rows
 * are added domain by domain, so a unit listed in two domains appears as two rows with one X each,
 * and the sort then places them together by description.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;


/// <summary>
/// Info window to display the category assignments for each forest domain in the treatment unit
/// </summary>
public partial class ForestDomainTUAssignmentDialog : Form
{
    public ForestDomainTUAssignmentDialog(List<ForestDomain> forestDomains)
    {
        InitializeComponent();
        LoadGrid(forestDomains);
        resizeWindowToFitGrid();
    }

    /// <summary>
    /// Load the grid with assignment data
    /// </summary>
    /// <param name="forestDomains"></param>
    public void LoadGrid(List<ForestDomain> forestDomains)
    {
        dataGridView1.Columns.Clear();

        DataTable dt = new DataTable();
        dt.Columns.Add("TreatmentUnit");

        // Column names drop commas, so two names that become equal after this make Columns.Add
        // throw, because DataTable column names must be unique.
        Func<ForestDomain, string> domainColumnName = (ForestDomain fd) => fd.Name.Replace(",", ""); 
        foreach ( var domain in forestDomains)
        {
            dt.Columns.Add(domainColumnName(domain));
        }

        foreach(ForestDomain domain in forestDomains)
        {
            foreach (TreatmentUnitInfo tu in domain.TreatmentUnitDescriptions.Values)
            {
                DataRow dr =  dt.NewRow();
                dr["TreatmentUnit"] = tu.Description;
                dr[domainColumnName(domain)] = "X";
                dt.Rows.Add(dr);
            }
        }

        DataView dataView = new DataView(dt) { Sort = "TreatmentUnit ASC" };

        dataGridView1.DataSource = dataView;

        // Column 0 is the unit description; the other columns hold X marks and are centred.
        if (dataGridView1.Columns.Count > 1)
        {
            for (int i = 1; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            }
        }
    }

    private void resizeWindowToFitGrid()
    {
        int scrollBarWidth = 20;
        int borderWidth = 25;
        int firstColumnWidth = 100;
        int otherColumnWidth = 90 + 10; // + padding
        int maxWidth = Screen.FromControl(this).Bounds.Width - scrollBarWidth;
        // Columns.Count includes the unit column; for example, four domains give 25 + 100 + 100 *
        // 5 = 625 pixels, bounded by 400 and by the screen width less 20.
        this.Width = Teldevex.Heureka.BaseLayer.HeurekaMath.HMath.MinMax(400, borderWidth + firstColumnWidth + otherColumnWidth * dataGridView1.Columns.Count, maxWidth);
    }
    private void _closeButton_Click(object sender, EventArgs e)
    {
        Close();
    }
}
