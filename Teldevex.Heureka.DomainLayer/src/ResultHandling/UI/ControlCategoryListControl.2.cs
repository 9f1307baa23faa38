/*
 * Lists control category names from a set of simulations in a one-column, full-row-select grid so
 * that the user can pick some of them. The grid is rebuilt on Load and on every
 * SetSelectedSimulations call. Each rebuild gathers the distinct category names of all
 * simulations, filtered by the two Show flags, into a table sorted through its default view.
 * GetSelectedControlCategories then reads the names of the selected rows back from the bound rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{

    /// <summary>
    /// User control to display a list with available control categories
    /// </summary>
    public class ControlCategoryListControl : UserControl
    {
        /// <summary>
        /// Starts empty, so a Load before any simulations are set binds an empty table.
        /// </summary>
        private List<Simulation> _selectedSimulations = new List<Simulation>();
        private bool _showTreatmentControlCategories;
        private bool _showResultControlCategories;

        private IContainer components;
        private DataGridView dataGridView1;


        /// <summary>
        /// constructor
        /// </summary>
        public ControlCategoryListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Property for defining what control categories to show: TreatmentControlCategories.
        /// </summary>
        [System.ComponentModel.Description("Show TreatmentControlCategories in dialogs"),
         System.ComponentModel.Category("Heureka"),
         System.ComponentModel.DefaultValue(false)]
        public bool ShowTreatmentControlCategories
        {
            get { return _showTreatmentControlCategories; }
            set { _showTreatmentControlCategories = value; }
        }

        /// <summary>
        /// Property for defining what control categories to show: ResultControlCategories.
        /// </summary>
        [System.ComponentModel.Description("Show ResultControlCategories in dialogs"),
         System.ComponentModel.Category("Heureka"),
         System.ComponentModel.DefaultValue(false)]
        public bool ShowResultControlCategories
        {
            get { return _showResultControlCategories; }
            set { _showResultControlCategories = value; }
        }

        /// <summary>
        /// Defines value to the list of selected simulations, used to collect control categories
        /// </summary>
        /// <param name="simulations">a list of simulations from witch to collect the control categories</param>
        public void SetSelectedSimulations(List<Simulation> simulations)
        {
            // Stores the caller's list itself and rebinds at once; the Show flags have to be set
            // beforehand to affect this binding.
            _selectedSimulations = simulations;
            bindDataGrid();
        }

        /// <summary>
        /// Gets the name of the selected control categories
        /// </summary>
        public List<string> GetSelectedControlCategories()
        {
            var result = new List<string>();

            foreach (DataGridViewRow row in dataGridView1.SelectedRows)
            {
                // The grid is bound to a DataTable, so each bound item is a DataRowView holding
                // the name column.
                result.Add(((DataRowView)(row.DataBoundItem))["ControlCategoryName"].ToString());
            }

            return result;
        }


        private void ControlCategoryListControl_Load(object sender, EventArgs e)
        {   
            bindDataGrid(); 
        }

        /// <summary>
        /// Bind controlcartegories name to the DataGridView.
        /// </summary>
        private void bindDataGrid()
        {
            // Binding can generate its own columns, so defineColumns replaces them with the single
            // fill-width name column.
            dataGridView1.DataSource = getControlCategoryNames();
            defineColumns();

            //make sure the list is white
            dataGridView1.ClearSelection();
        }

        /// <summary>
        /// Get distinct ControlCategoryNames
        /// </summary>
        private DataTable getControlCategoryNames()
        {
            var resultTable = new DataTable();

            foreach (Simulation sim in _selectedSimulations)
            {
                var controlCategoryTable = sim.GetResultControlCategories();

                // The column is only created inside the loop, so with no simulations the table has
                // no columns at all.
                if (!resultTable.Columns.Contains("ControlCategoryName"))
                {
                    resultTable.Columns.Add(new DataColumn("ControlCategoryName", System.Type.GetType("System.String")));
                }

                for (int i = 0; i < controlCategoryTable.Rows.Count; i++)
                {
                    var isTreatmentTabel = (bool)controlCategoryTable.Rows[i]["TreatmentControlCategory"];

                    //add ControlCategory if "any" or match TreatmentControlCategory property
                    if (isTreatmentTabel == _showTreatmentControlCategories || isTreatmentTabel != _showResultControlCategories)
                    {
                        var controlCatergoryName = (string)controlCategoryTable.Rows[i]["ControlCategoryName"];
                        //check if value exists in result table
                        if (resultTable.Select("ControlCategoryName = '" + (controlCatergoryName ?? string.Empty).Replace("'", "''") + "'").Length == 0)
                        {
                            DataRow newRow = resultTable.NewRow();
                            newRow["ControlCategoryName"] = controlCatergoryName;
                            resultTable.Rows.Add(newRow);
                        }
                    }
                }
            }

            // Sorting on a column that does not exist throws, so the sort is set only when at
            // least one simulation created the column.
            if (resultTable.Columns.Contains("ControlCategoryName"))
            {
                // Only the default view is sorted, and the grid shows rows through that view; the
                // table's own row order stays as inserted.
                resultTable.DefaultView.Sort = "ControlCategoryName ASC";
            }

            return resultTable;
        }

        private void defineColumns()
        {
            dataGridView1.Columns.Clear();

            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            
            nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            nameColumn.DataPropertyName = "ControlCategoryName";
            nameColumn.HeaderText = "CategoryName";
            nameColumn.ReadOnly = true;

            dataGridView1.Columns.Add(nameColumn);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Full-row selection is what lets GetSelectedControlCategories read SelectedRows; Load is
        /// wired here to trigger the first binding.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlCategoryListControl));
            dataGridView1 = new DataGridView();
            ((ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // ControlCategoryListControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Name = "ControlCategoryListControl";
            Load += ControlCategoryListControl_Load;
            ((ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }
    }
}
