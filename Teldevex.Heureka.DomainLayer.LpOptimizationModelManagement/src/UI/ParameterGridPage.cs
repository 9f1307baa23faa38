/*
 * Hosts a public DataGridView whose rows callers fill. Users cannot add or delete rows and select
 * single cells. When the user leaves a row, every comma in its cell values is turned into a
 * period.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Summary description for ParameterGridPage.
    /// </summary>
    public class ParameterGridPage : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Public, so owning code can set up columns and rows directly.
        /// </summary>
        public DataGridView dataGridView1;

        public ParameterGridPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Wired here rather than in InitializeComponent, so the designer code does not hold
            // this handler.
            dataGridView1.RowValidating += new DataGridViewCellCancelEventHandler(dataGridView1RowValidating);
        }

        private void dataGridView1_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
        }


        private void dataGridView1RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Runs on the row being left, given by e.RowIndex, and checks each of its cells.
            foreach (DataGridViewCell cell in dataGridView1.Rows[e.RowIndex].Cells)
            {
                // Empty cells are skipped, so ToString is never called on null.
                if (cell.Value != null)
                {
                    string newvalue = cell.Value.ToString();
                    if (newvalue.IndexOf(",") >= 0)
                    {
                        // Every comma is replaced, so "1,5" becomes "1.5" and "1,2,3" becomes
                        // "1.2.3". The cell then holds a string, even if it held another type
                        // before.
                        cell.Value = newvalue.Replace(",", ".");
                    }
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterGridPage));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            // 
            // ParameterGridPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ParameterGridPage";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
