/*
 * Shows, for each treatment unit of one forest domain, a row of cells coloured by the control
 * category the config assigns it in each period, beside a legend that maps category names to
 * colours. Loading builds the legend first, which also fills the Guid-to-colour map that grid
 * cells later read. Each grid build runs the domain evaluation and the config caching on worker
 * threads, then adds columns and rows on the UI thread while the loader image shows. Cells and
 * legend rows carry their colour in Tag, and the CellPainting handlers copy it into the back
 * colour.
 */
namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    using Properties;
    using ProjectHandling;
    using BaseLayer.ConfigurationHandling;
    using BaseLayer.HeurekaForms;
    using CategoryConfigs;
    using Diagram.UI;
    using Forest;
    using Crownwood.DotNetMagic.Common;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    public class CategoryAssignmentPreviewDialog : HeurekaForm
    {
        private ForestDomainTemplate _template;
        private ForestDomain _domain;
        private ICategoryConfig _config;
        /// <summary>
        /// Filled only on the first grid build and reused on later rebuilds; only the evaluation
        /// result for _domain is kept.
        /// </summary>
        private IList<TreatmentUnitInfo> _treatmentUnits;
        /// <summary>
        /// Built by setupColorDictionary during setupLegend, so the legend must be set up before
        /// any grid fill reads it through colorFromConfig.
        /// </summary>
        private IDictionary<Guid, Color> _colorDictionary;
        private bool _gridBuilding;
        private bool _gridRebuildPending;

        public CategoryAssignmentPreviewDialog(
            ForestDomainTemplate template,
            ForestDomain domain,
            ICategoryConfig config)
        {
            InitializeComponent();
            _template = template;
            _domain = domain;
            _config = config;
        }

        private void CategoryAssignmentPreviewDialog_Load(object sender, EventArgs e)
        {
            setupLegend();
            setupGrid();
        }

        /// <summary>
        /// Runs on load and again on every period change; the finally hides the loader even when
        /// evaluation or caching throws.
        /// </summary>
        private async void setupGrid()
        {
            if (_gridBuilding)
            {
                _gridRebuildPending = true;
                return;
            }
            _gridBuilding = true;
            showLoader();
            try
            {
                do
                {
                    _gridRebuildPending = false;
                    await cacheTreatmentUnits();
                    // Columns must exist before fillGrid, which indexes cells by period position.
                    initGridColumns();
                    await fillGrid();
                } while (_gridRebuildPending);
            }
            finally
            {
                _gridBuilding = false;
                hideLoader();
            }
        }

        private void showLoader()
        {
            centerLoader();
            _loaderPictureBox.Visible = true;
        }

        private void hideLoader()
        {
            _loaderPictureBox.Visible = false;
        }

        private async Task cacheTreatmentUnits()
        {
            await Task.Run(() =>
            {
                // The null check sits inside the worker, so later rebuilds finish without
                // evaluating again.
                if (_treatmentUnits == null)
                {
                    // The evaluation returns results keyed by domain, and it runs off the UI
                    // thread because it can be slow.
                    var result = _template.EvaluateForestDomains(_template.Project, true, false, null, null);
                    _treatmentUnits = result[_domain];
                }
            });
        }

        private void initGridColumns()
        {
            dataGridView1.Columns.Clear();
            // Column 0 holds the unit description and takes the spare width; period i goes in
            // column i + 1.
            int columnNo = dataGridView1.Columns.Add(Resources.Treatment_Unit, Resources.Treatment_Unit);
            var column = dataGridView1.Columns[columnNo];
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            column.ReadOnly = true;
            column.MinimumWidth = 100;
            for (int i = 0; i < NumPeriods; i++)
            {
                // Headers are zero-based: with 15 periods the columns read "0" to "14".
                string header = i.ToString();
                columnNo = dataGridView1.Columns.Add(header, header);
                column = dataGridView1.Columns[columnNo];
                column.Width = 27;
                column.MinimumWidth = 27;
                column.ReadOnly = true;
            }
        }

        private async Task fillGrid()
        {
            await Task.Run(() =>
            {
                // The config re-caches from the project on every rebuild, before any category
                // lookup below.
                _config.CacheFromProject(_template.Project);
            });
            if (_gridRebuildPending)
                return;
            foreach (var treatmentUnitInfo in _treatmentUnits)
            {
                // After the await this loop runs back on the UI thread, so rows can be added
                // directly.
                int newRowIndex = dataGridView1.Rows.Add(treatmentUnitInfo.Description);
                var newRow = dataGridView1.Rows[newRowIndex];
                for (int i = 0; i < NumPeriods; i++)
                {
                    var cell = newRow.Cells[i + 1];
                    var controlCategory = _config.GetControlCategoryForTreatmentUnit(treatmentUnitInfo.Guid, i);
                    // With no category the cell gets no Tag and keeps the grid's default colour,
                    // like the legend's final row.
                    if (controlCategory != null)
                    {
                        cell.Tag = colorFromConfig(controlCategory.Guid);
                        cell.ToolTipText = controlCategory.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Truncates the spinner's decimal value; the form starts it at 15.
        /// </summary>
        private int NumPeriods => (int)periodsUpDown.Value;

        private void setupLegend()
        {
            var controlCategories = _template.Project.GetItems(typeof(ControlCategory))
                .Cast<ControlCategory>().ToList();
            setupColorDictionary(controlCategories);
            foreach (var controlCategory in controlCategories)
            {
                int rowIndex = legendGrid.Rows.Add();
                var row = legendGrid.Rows[rowIndex];
                row.Cells[0].Value = controlCategory.Name;
                row.Tag = colorFromConfig(controlCategory.Guid);
            }
            // The final row has no Tag, so it shows the default cell colour used for unassigned
            // periods.
            legendGrid.Rows.Add(Resources.CategoryAssignmentPreviewDialog_No_category_assigned, null);
        }

        private void setupColorDictionary(IList<ControlCategory> controlCategories)
        {
            _colorDictionary = new Dictionary<Guid, Color>();
            var colors = ColorsAndSymbols.SetupColorsAndSymbols();
            for (int i = 0; i < controlCategories.Count; i++)
            {
                var controlCategory = controlCategories[i];
                // Colours are picked by index modulo palette size, so with a 10-colour palette the
                // eleventh category (index 10) reuses the first colour.
                _colorDictionary[controlCategory.Guid] = colors[i % colors.Count].Color;
            }
        }

        private Color colorFromConfig(Guid controlCategoryGuid)
        {
            // An unknown Guid gives White instead of throwing.
            if (!_colorDictionary.TryGetValue(controlCategoryGuid, out Color color))
                color = Color.White;
            return color;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void legendGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only the colour column of data rows is tinted; a header cell arrives with RowIndex
            // -1.
            if (e.ColumnIndex == legendColorColumn.Index && e.RowIndex >= 0)
            {
                var row = legendGrid.Rows[e.RowIndex];
                if (row.Tag is Color)
                {
                    Color rectColor = (Color)row.Tag;
                    // Only the style changes and the event stays unhandled, so the grid still does
                    // the default painting with this back colour.
                    e.CellStyle.BackColor = rectColor;
                }
            }
        }

        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                var cell = dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (cell.Tag is Color)
                {
                    e.CellStyle.BackColor = (Color)cell.Tag;
                }
            }
        }

        private void periodsUpDown_ValueChanged(object sender, EventArgs e)
        {
            setupGrid();
        }

        private void dataGridView1_SizeChanged(object sender, EventArgs e)
        {
            centerLoader();
        }

        private void centerLoader()
        {
            // Example: a 400-pixel-wide grid and a 32-pixel loader give (400 - 32) / 2 = 184, and
            // then the grid's X is added.
            var centerX = (dataGridView1.Size.Width - _loaderPictureBox.Width) / 2;
            var centerY = (dataGridView1.Size.Height - _loaderPictureBox.Height) / 2;
            centerX += dataGridView1.Location.X;
            centerY += dataGridView1.Location.Y;
            var newLocation = new Point(centerX, centerY);
            _loaderPictureBox.Location = newLocation;
        }

        private IContainer components;
        private DataGridView dataGridView1;
        private NumericUpDown periodsUpDown;
        private Label label1;
        private Button closeButton;
        private Panel panel1;
        private Panel panel2;
        private DataGridView legendGrid;
        private Panel panel3;
        private DataGridViewTextBoxColumn legendControlCategoryColumn;
        private DataGridViewTextBoxColumn legendColorColumn;
        private PictureBox _loaderPictureBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ValueChanged is attached after Value is set to 15, so that assignment does not start a
        /// grid build before Load.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CategoryAssignmentPreviewDialog));
            dataGridView1 = new DataGridView();
            periodsUpDown = new NumericUpDown();
            label1 = new Label();
            closeButton = new Button();
            panel1 = new Panel();
            panel2 = new Panel();
            _loaderPictureBox = new PictureBox();
            legendGrid = new DataGridView();
            legendControlCategoryColumn = new DataGridViewTextBoxColumn();
            legendColorColumn = new DataGridViewTextBoxColumn();
            panel3 = new Panel();
            ((ISupportInitialize)dataGridView1).BeginInit();
            ((ISupportInitialize)periodsUpDown).BeginInit();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            ((ISupportInitialize)_loaderPictureBox).BeginInit();
            ((ISupportInitialize)legendGrid).BeginInit();
            panel3.SuspendLayout();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeColumns = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.Name = "dataGridView1";
            dataGridView1.CellPainting += dataGridView1_CellPainting;
            dataGridView1.SizeChanged += dataGridView1_SizeChanged;
            // 
            // periodsUpDown
            // 
            resources.ApplyResources(periodsUpDown, "periodsUpDown");
            periodsUpDown.Name = "periodsUpDown";
            periodsUpDown.Value = new decimal(new int[] { 15, 0, 0, 0 });
            periodsUpDown.ValueChanged += periodsUpDown_ValueChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += closeButton_Click;
            // 
            // panel1
            // 
            panel1.Controls.Add(label1);
            panel1.Controls.Add(periodsUpDown);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // panel2
            // 
            panel2.Controls.Add(dataGridView1);
            panel2.Controls.Add(legendGrid);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // _loaderPictureBox
            // 
            _loaderPictureBox.Image = Resources.loader_white;
            resources.ApplyResources(_loaderPictureBox, "_loaderPictureBox");
            _loaderPictureBox.Name = "_loaderPictureBox";
            _loaderPictureBox.TabStop = false;
            // 
            // legendGrid
            // 
            legendGrid.AllowUserToAddRows = false;
            legendGrid.AllowUserToDeleteRows = false;
            legendGrid.AllowUserToResizeColumns = false;
            legendGrid.AllowUserToResizeRows = false;
            legendGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            legendGrid.Columns.AddRange(new DataGridViewColumn[] { legendControlCategoryColumn, legendColorColumn });
            resources.ApplyResources(legendGrid, "legendGrid");
            legendGrid.Name = "legendGrid";
            legendGrid.RowHeadersVisible = false;
            legendGrid.CellPainting += legendGrid_CellPainting;
            // 
            // legendControlCategoryColumn
            // 
            legendControlCategoryColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(legendControlCategoryColumn, "legendControlCategoryColumn");
            legendControlCategoryColumn.Name = "legendControlCategoryColumn";
            legendControlCategoryColumn.ReadOnly = true;
            // 
            // legendColorColumn
            // 
            legendColorColumn.FillWeight = 55F;
            resources.ApplyResources(legendColorColumn, "legendColorColumn");
            legendColorColumn.Name = "legendColorColumn";
            legendColorColumn.ReadOnly = true;
            // 
            // panel3
            // 
            panel3.Controls.Add(closeButton);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // CategoryAssignmentPreviewDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = closeButton;
            Controls.Add(_loaderPictureBox);
            Controls.Add(panel2);
            Controls.Add(panel3);
            Controls.Add(panel1);
            Name = "CategoryAssignmentPreviewDialog";
            Style = VisualStyle.Plain;
            Load += CategoryAssignmentPreviewDialog_Load;
            ((ISupportInitialize)dataGridView1).EndInit();
            ((ISupportInitialize)periodsUpDown).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            ((ISupportInitialize)_loaderPictureBox).EndInit();
            ((ISupportInitialize)legendGrid).EndInit();
            panel3.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
