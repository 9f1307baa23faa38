/*
 * Shows, for one forest domain, a grid of its treatment units by period, where each period cell is
 * coloured by the control category the category config assigns to that unit and period, next to a
 * legend of every project control category and its colour. On load the legend is built first,
 * which also fills the Guid-to-colour dictionary, and then the grid is filled. Changing the period
 * count reruns the grid fill. The slow work runs on background tasks, and two flags merge requests
 * that arrive during a fill into one more pass. Colours are stored in row and cell Tags and
 * applied by the CellPainting handlers.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Logging;
using Teldevex.Heureka.DomainLayer.Diagram.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    public class CategoryAssignmentPreviewDialog : HeurekaForm
    {
        /// <summary>
        /// The template, domain and config are set only in the constructor; the template's Project
        /// feeds the evaluation, the config cache and the legend.
        /// </summary>
        private ForestDomainTemplate _template;
        private ForestDomain _domain;
        private ICategoryConfig _config;
        /// <summary>
        /// Stays null until the first pass of cacheTreatmentUnits and is reused afterwards, so
        /// changing the period count does not evaluate the project area again.
        /// </summary>
        private IList<TreatmentUnitInfo> _treatmentUnits;
        /// <summary>
        /// Built by setupColorDictionary; colorFromConfig reads it, so it must exist before any
        /// grid fill.
        /// </summary>
        private IDictionary<Guid, Color> _colorDictionary;
        /// <summary>
        /// True while the fill loop in setupGrid runs. Each await hands control back to the message
        /// loop, so ValueChanged can call setupGrid again during a fill.
        /// </summary>
        private bool _gridFillRunning;
        /// <summary>
        /// Set by a setupGrid call that arrives during a fill; checked after each pass and again in
        /// fillGrid after the config is cached.
        /// </summary>
        private bool _gridRefillPending;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.NumericUpDown periodsUpDown;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.DataGridView legendGrid;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.DataGridViewTextBoxColumn legendControlCategoryColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn legendColorColumn;
        private System.Windows.Forms.PictureBox _loaderPictureBox;

        public CategoryAssignmentPreviewDialog(ForestDomainTemplate template, ForestDomain domain, ICategoryConfig config)
        {
            InitializeComponent();
            _template = template;
            _domain = domain;
            _config = config;
        }

        #region Events

        private void CategoryAssignmentPreviewDialog_Load(object sender, EventArgs e)
        {
            // The legend must come first because it builds the colour dictionary that the grid
            // fill uses.
            setupLegend();
            setupGrid();
        }

        private async void setupGrid()
        {
            // Example: the user changes the periods from 15 to 16 while a fill is awaiting. The
            // second call only sets the pending flag and returns, and the running loop then makes
            // another pass with 17 columns.
            if (_gridFillRunning)
            {
                _gridRefillPending = true;
                return;
            }
            _gridFillRunning = true;
            showLoader();
            try
            {
                do
                {
                    // The flag is cleared before the pass starts, so a request made during this
                    // pass is still seen by the while check.
                    _gridRefillPending = false;
                    await cacheTreatmentUnits();
                    initGridColumns();
                    await fillGrid();
                }
                while (_gridRefillPending);
            }
            finally
            {
                // Runs even when a step throws, so the dialog is not left with the loader shown
                // and further refills blocked.
                _gridFillRunning = false;
                hideLoader();
            }
        }

        #endregion

        #region Show/hide loader
        private void showLoader()
        {
            centerLoader();
            _loaderPictureBox.Visible = true;
        }

        private void hideLoader()
        {
            _loaderPictureBox.Visible = false;
        }
        #endregion

        #region Cache treatment units
        /// <summary>
        /// The Project Area is only evaluated once, then cached in member variables for performance.
        /// </summary>
        private async Task cacheTreatmentUnits()
        {
            await Task.Run(() =>
            {
                if (_treatmentUnits == null)
                {
                    // Runs on the thread pool. Only the entry for this dialog's domain is kept.
                    var domains = _template.EvaluateForestDomains(_template.Project, true, false, null);

                    _treatmentUnits = domains[_domain];
                }
            });
        }
        #endregion

        #region Setup grid

        private void initGridColumns()
        {
            // Each pass rebuilds the columns from scratch, so the grid always has 1 + NumPeriods
            // columns, for example 16 with the default value of 15.
            dataGridView1.Columns.Clear();

            // Treatment Unit description
            int firstIndex = dataGridView1.Columns.Add(Resources.Treatment_Unit, Resources.Treatment_Unit);
            var firstColumn = dataGridView1.Columns[firstIndex];
            firstColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            firstColumn.ReadOnly = true;
            firstColumn.MinimumWidth = 100;

            // Add period columns
            for (int i = 0; i < NumPeriods; i++)
            {
                string header = i.ToString();
                int index = dataGridView1.Columns.Add(header, header);
                var column = dataGridView1.Columns[index];
                column.Width = 27;
                column.MinimumWidth = 27;
                column.ReadOnly = true;
            }
        }

        private async Task fillGrid()
        {
            await Task.Run(() =>
            {
                _config.CacheFromProject(_template.Project);
            });

            // A newer request has come in, so filling rows now would be wasted; the loop in
            // setupGrid rebuilds the columns and fills again.
            if (_gridRefillPending)
            {
                return;
            }

            foreach (var treatmentUnit in _treatmentUnits)
            {
                // Only the description column gets a value. Period cells have no text and show
                // colour through their Tag.
                int rowIndex = dataGridView1.Rows.Add(new object[] { treatmentUnit.Description });
                var row = dataGridView1.Rows[rowIndex];

                // First column contains row labels (e.g. treatment unit description), so start at "period" column 1.
                for (int period = 0; period < NumPeriods; period++)
                {
                    // Period p lives in column p + 1, so period 0 is the cell under the header
                    // "0".
                    DataGridViewCell cell = row.Cells[period + 1];

                    // Get color (might be null if not assigned)
                    IControlCategory category = _config.GetControlCategoryForTreatmentUnit(treatmentUnit.Guid, period);
                    // With no category, the cell gets no Tag and keeps the grid's default
                    // background.
                    if (null != category)
                    {
                        cell.Tag = colorFromConfig(category.Guid);
                        cell.ToolTipText = category.Name;
                    }
                }
            }
        }
        #endregion

        #region Number of periods

        /// <summary>
        /// Converts the spinner's decimal to int. A value of 0 leaves only the description column.
        /// </summary>
        private int NumPeriods => (int)periodsUpDown.Value;

        private void periodsUpDown_ValueChanged(object sender, EventArgs e)
        {
            setupGrid();
        }
        #endregion

        #region Setup Legend

        private void setupLegend()
        {
            List<ControlCategory> controlCategories = _template.Project.GetItems(typeof(ControlCategory)).Cast<ControlCategory>().ToList();
            setupColorDictionary(controlCategories);

            foreach (var category in controlCategories)
            {
                int index = legendGrid.Rows.Add();
                var row = legendGrid.Rows[index];
                row.Cells[0].Value = category.Name;
                // The colour sits on the row Tag, and legendGrid_CellPainting applies it to the
                // colour column only.
                row.Tag = colorFromConfig(category.Guid);
            }

            // Add "No category assigned" color.
            legendGrid.Rows.Add(new object[] { Resources.CategoryAssignmentPreviewDialog_No_category_assigned, null });
        }

        private void setupColorDictionary(IList<ControlCategory> controlCategories)
        {
            _colorDictionary = new Dictionary<Guid, Color>();

            var colorsAndSymbols = ColorsAndSymbols.SetupColorsAndSymbols();

            for (int i = 0; i < controlCategories.Count; i++)
            {
                var category = controlCategories[i];
                // The palette is reused cyclically. Example: with 10 palette entries, the category
                // at index 10 gets entry 0 and shares its colour with the first category.
                _colorDictionary[category.Guid] = colorsAndSymbols[i % colorsAndSymbols.Count].Color;
            }
        }

        private Color colorFromConfig(Guid controlCategoryGuid)
        {
            Color color;
            if (!_colorDictionary.TryGetValue(controlCategoryGuid, out color))
            {
                // A category Guid that is not in the dictionary, such as one missing from the
                // project item list, is shown as white.
                color = Color.White;
            }
            return color;
        }
        #endregion
        #region Close
        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion
        #region Cell Painting

        private void legendGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // A RowIndex of -1 is the header row, which is left alone.
            if (e.ColumnIndex == legendColorColumn.Index && e.RowIndex >= 0)
            {
                var row = legendGrid.Rows[e.RowIndex];
                if (row.Tag is Color)
                {
                    Color color = (Color)row.Tag;
                    e.CellStyle.BackColor = color;
                }
            }
        }


        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Negative indexes are header cells. Setting CellStyle.BackColor here affects the
            // default painting that follows, since the handler does not set Handled.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                DataGridViewCell cell = dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (cell.Tag is Color)
                {
                    e.CellStyle.BackColor = (Color)cell.Tag;
                }
            }
        }
        #endregion

        #region Methods to center loader
        private void dataGridView1_SizeChanged(object sender, EventArgs e)
        {
            centerLoader();
        }

        /// <summary>
        /// Positions _loaderPictureBox in the center of the datagridview.
        /// </summary>
        private void centerLoader()
        {
            // Example: a 400x300 grid at (10,40) and a 32x32 loader give (184+10, 134+40) =
            // (194,174).
            int centerX = (dataGridView1.Size.Width - _loaderPictureBox.Width) / 2;
            int centerY = (dataGridView1.Size.Height - _loaderPictureBox.Height) / 2;
            centerX += dataGridView1.Location.X;
            centerY += dataGridView1.Location.Y;

            var point = new Point(centerX, centerY);
            _loaderPictureBox.Location = point;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// periodsUpDown.Value is set to 15 before its ValueChanged handler is attached, so
        /// setupGrid does not run during construction. The loader is added to the form before the
        /// panels, which puts it in front of them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoryAssignmentPreviewDialog));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.periodsUpDown = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.closeButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this._loaderPictureBox = new System.Windows.Forms.PictureBox();
            this.legendGrid = new System.Windows.Forms.DataGridView();
            this.legendControlCategoryColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.legendColorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel3 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.periodsUpDown)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._loaderPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.legendGrid)).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
            this.dataGridView1.SizeChanged += new System.EventHandler(this.dataGridView1_SizeChanged);
            // 
            // periodsUpDown
            // 
            resources.ApplyResources(this.periodsUpDown, "periodsUpDown");
            this.periodsUpDown.Name = "periodsUpDown";
            this.periodsUpDown.Value = new decimal(new int[] { 15, 0, 0, 0 });
            this.periodsUpDown.ValueChanged += new System.EventHandler(this.periodsUpDown_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.periodsUpDown);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.dataGridView1);
            this.panel2.Controls.Add(this.legendGrid);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // _loaderPictureBox
            // 
            this._loaderPictureBox.Image = Teldevex.Heureka.DomainLayer.Properties.Resources.loader_white;
            resources.ApplyResources(this._loaderPictureBox, "_loaderPictureBox");
            this._loaderPictureBox.Name = "_loaderPictureBox";
            this._loaderPictureBox.TabStop = false;
            // 
            // legendGrid
            // 
            this.legendGrid.AllowUserToAddRows = false;
            this.legendGrid.AllowUserToDeleteRows = false;
            this.legendGrid.AllowUserToResizeColumns = false;
            this.legendGrid.AllowUserToResizeRows = false;
            this.legendGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.legendGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.legendControlCategoryColumn,
            this.legendColorColumn});
            resources.ApplyResources(this.legendGrid, "legendGrid");
            this.legendGrid.Name = "legendGrid";
            this.legendGrid.RowHeadersVisible = false;
            this.legendGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.legendGrid_CellPainting);
            // 
            // legendControlCategoryColumn
            // 
            this.legendControlCategoryColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.legendControlCategoryColumn, "legendControlCategoryColumn");
            this.legendControlCategoryColumn.Name = "legendControlCategoryColumn";
            this.legendControlCategoryColumn.ReadOnly = true;
            // 
            // legendColorColumn
            // 
            this.legendColorColumn.FillWeight = 55F;
            resources.ApplyResources(this.legendColorColumn, "legendColorColumn");
            this.legendColorColumn.Name = "legendColorColumn";
            this.legendColorColumn.ReadOnly = true;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.closeButton);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // CategoryAssignmentPreviewDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this._loaderPictureBox);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Name = "CategoryAssignmentPreviewDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.Load += new System.EventHandler(this.CategoryAssignmentPreviewDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.periodsUpDown)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._loaderPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.legendGrid)).EndInit();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
