using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using System.Data.SqlTypes;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    /// <summary>
    /// A dialog that displays the assignment of forest domains and treatment units
    /// </summary>
    public partial class ForestDomainTUAssignmentDialog : Form
    {
        /// <summary>
        /// Initializes a <see cref="ForestDomainTUAssignmentDialog"/> instance
        /// </summary>
        /// <param name="forestDomains">The list of forest domains to build the assignment list from</param>
        public ForestDomainTUAssignmentDialog(List<ForestDomain> forestDomains)
        {
            InitializeComponent();
            LoadGrid(forestDomains);
            resizeWindowToFitGrid();
        }

        /// <summary>
        /// Loads the forest domains into the data grid view
        /// </summary>
        /// <param name="forestDomains">The list of forest domains</param>
        public void LoadGrid(List<ForestDomain> forestDomains)
        {
            dataGridView1.Columns.Clear();

            //create the datatable
            DataTable tuTable = new DataTable();
            tuTable.Columns.Add("TreatmentUnit"); //Treatment Unit
            // Commas are stripped from domain names, and each column is looked up by the same
            // stripped name, so adding and filling must use the same function.
            Func<ForestDomain, string> getForestDomainName = (fd) => { return fd.Name.Replace(",", ""); };
            foreach (ForestDomain f in forestDomains)
            {
                //add every forest domain as a column (with its name)
                tuTable.Columns.Add(getForestDomainName(f));
            }

            // Each row carries one treatment unit and one mark, so a unit in several domains
            // appears as several rows with one X each.
            foreach (ForestDomain f in forestDomains)
            {
                foreach (TreatmentUnitInfo tu in f.TreatmentUnitDescriptions.Values)
                {
                    DataRow r = tuTable.NewRow();
                    r["TreatmentUnit"] = tu.Description; //treatment unit
                    // The mark goes only into the owning domain's column; the other domain columns
                    // in the row stay empty.
                    r[getForestDomainName(f)] = "X"; //forest domain

                    tuTable.Rows.Add(r);
                }
            }

            DataView tuView = new DataView(tuTable);
            // Sorting by description groups the repeated rows of a unit that belongs to several
            // domains.
            tuView.Sort = "TreatmentUnit ASC";
            dataGridView1.DataSource = tuView;
            //center the contents of all value columns
            if (dataGridView1.Columns.Count > 1)
            {
                // Column 0 holds the treatment unit description and stays left aligned; only the
                // domain mark columns are centered.
                for (int i = 1; i < dataGridView1.Columns.Count; i++)
                {
                    dataGridView1.Columns[i].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                }
            }
        }

        /// <summary>
        /// Resizes the dialog to fit the grid
        /// </summary>
        private void resizeWindowToFitGrid()
        {
            // For example, 3 domains give 4 columns and a width of 69 + 404 = 473 pixels.
            int newWidth = 69 + 101 * dataGridView1.Columns.Count; //fixed offset + 101 pixels per column
            // The width is at least 400 pixels and never wider than the current screen minus 20
            // pixels.
            Width = HMath.MinMax(400, newWidth, Screen.FromControl(this).Bounds.Width - 20); //limit maximum to screen, with 20 pixel tolerance
        }

        /// <summary>
        /// Closes the dialog
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">Event arguments</param>
        private void _closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
