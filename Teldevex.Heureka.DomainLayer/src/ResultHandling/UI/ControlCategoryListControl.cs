/*
 * Lists the distinct control category names found across a set of simulations in a single
 * read-only grid column, and returns the names in whichever rows the user has selected. The grid
 * is rebuilt from scratch on load and each time a new simulation list is handed in: a fresh
 * DataTable is filled, the columns are redefined, and the selection is cleared. The two Show flags
 * decide which categories pass the filter. They are read only when the grid is rebuilt, so
 * changing them takes effect on the next rebuild.
 */
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ControlCategoryListControl : UserControl
    {
        private bool _showTreatmentControlCategories;

        private bool _showResultControlCategories;

        private IContainer components;

        private DataGridView dataGridView1;

        /// <summary>
        /// Starts as an empty list, so a load before any simulations are set gives an empty grid
        /// instead of looping over null.
        /// </summary>
        private List<Simulation> _selectedSimulations = new List<Simulation>();

        public ControlCategoryListControl()
        {
            InitializeComponent();
        }

        [Description("Show TreatmentControlCategories in dialogs")]
        [Category("Heureka")]
        [DefaultValue(false)]
        public bool ShowTreatmentControlCategories
        {
            get { return _showTreatmentControlCategories; }
            set { _showTreatmentControlCategories = value; }
        }

        [Description("Show ResultControlCategories in dialogs")]
        [Category("Heureka")]
        [DefaultValue(false)]
        public bool ShowResultControlCategories
        {
            get { return _showResultControlCategories; }
            set { _showResultControlCategories = value; }
        }

        public void SetSelectedSimulations(List<Simulation> simulations)
        {
            // The caller's list is kept by reference, so any later changes the caller makes to it
            // show up on the next rebuild.
            _selectedSimulations = simulations;
            bindDataGrid();
        }

        public List<string> GetSelectedControlCategories()
        {
            var returnList = new List<string>();
            foreach (DataGridViewRow row in dataGridView1.SelectedRows)
            {
                // The cast holds because a grid bound to a DataTable gets its rows through the
                // table's DefaultView as DataRowView items. With full-row selection, each selected
                // row yields exactly one name.
                returnList.Add((((DataRowView)(row.DataBoundItem))["ControlCategoryName"]).ToString());
            }
            return returnList;
        }

        private void ControlCategoryListControl_Load(object sender, EventArgs e)
        {
            bindDataGrid();
        }

        private void bindDataGrid()
        {
            dataGridView1.DataSource = getControlCategoryNames();
            defineColumns();
            // Clearing right after binding means no row starts out selected, so
            // GetSelectedControlCategories returns an empty list until the user picks rows.
            dataGridView1.ClearSelection();
        }

        private DataTable getControlCategoryNames()
        {
            DataTable dtControlCategoryNames = new DataTable();

            foreach (Simulation sim in _selectedSimulations)
            {
                var controlCategories = sim.GetResultControlCategories();

                // Make sure the table has the correct name column
                if (!dtControlCategoryNames.Columns.Contains("ControlCategoryName"))
                {
                    // The column is added only once, inside the loop, so when there are no
                    // simulations the table has no columns at all.
                    dtControlCategoryNames.Columns.Add(new DataColumn("ControlCategoryName", typeof(string)));
                }

                foreach (var category in controlCategories)
                {
                    bool isTreatment = category.TreatmentControlCategory;

                    // Worked cases: with the treatment flag true and the result flag false, only
                    // treatment categories pass. With the treatment flag false and the result flag
                    // true, only non-treatment categories pass. When both flags are equal, every
                    // category passes.
                    if (isTreatment == ShowTreatmentControlCategories ||
                        isTreatment != ShowResultControlCategories)
                    {
                        // A null name is stored as an empty string, so all null names collapse
                        // into one blank row.
                        string categoryName = category.ControlCategoryName ?? string.Empty;

                        // If it isn't in the table yet, add it
                        var existingRow = dtControlCategoryNames.Select(string.Format("ControlCategoryName = '{0}'", categoryName.Replace("'", "''")));
                        // The lookup above doubles single quotes so that a name containing an
                        // apostrophe still forms a valid filter expression. An empty result means
                        // the name is new, which keeps each name once across all simulations.
                        if (existingRow.Length == 0)
                        {
                            var dr = dtControlCategoryNames.NewRow();
                            dr["ControlCategoryName"] = categoryName;
                            dtControlCategoryNames.Rows.Add(dr);
                        }
                    }
                }
            }

            // Make sure dataset is sorted
            if (dtControlCategoryNames.Columns.Contains("ControlCategoryName"))
            {
                // The grid displays the DefaultView, so this orders the shown rows without
                // reordering the table. The check skips sorting when no simulations produced the
                // column.
                dtControlCategoryNames.DefaultView.Sort = "ControlCategoryName ASC";
            }

            return dtControlCategoryNames;
        }

        private void defineColumns()
        {
            // Setting DataSource can generate columns automatically, so they are cleared first,
            // leaving exactly the one column defined below.
            dataGridView1.Columns.Clear();

            //ControlCategoryName column
            DataGridViewTextBoxColumn textBoxColumn = new DataGridViewTextBoxColumn();
            textBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            textBoxColumn.DataPropertyName = "ControlCategoryName";
            textBoxColumn.HeaderText = "CategoryName";
            textBoxColumn.ReadOnly = true;

            dataGridView1.Columns.Add(textBoxColumn);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlCategoryListControl));
            dataGridView1 = new DataGridView();
            ((ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Name = "ControlCategoryListControl";
            Load += new EventHandler(ControlCategoryListControl_Load);
            ((ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }
    }
}
