/*
 * Shows a species-by-coefficient grid for a stem-density thinning guide and lets the user edit it.
 * The constructor works on the object returned by Clone of the passed settings and fills one
 * column per BasalAreaCalculatorSpecies value from that object. ThinningGuideSettings hands that
 * object back to the caller. Key filtering and cell validation keep entries parseable as doubles
 * in the current culture. Only the OK button writes the grid back into the settings. Row order is
 * fixed, and each row index maps to the same coefficient when loading and when saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Crownwood.DotNetMagic.Common;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
    public class StemDensityThinningGuideCoefficientsDialog : BaseLayer.HeurekaForms.HeurekaForm
    {
        readonly TreatmentModelControlTable.StemDensityThinningGuideSettings _guideSettings;

        static readonly char _decimalSeparator = Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

        /// <summary>
        /// Species are reached by casting 0 to _spCount-1 to the enum, so its values are taken to
        /// run contiguously from zero.
        /// </summary>
        readonly int _spCount = Enum.GetValues(typeof(BasalAreaCalculatorSpecies)).Length;

        /// <summary>
        /// Header texts are in enum value order, so header i belongs to the configuration for
        /// species i.
        /// </summary>
        readonly string[] _topHeaders = Enum.GetNames(typeof(BasalAreaCalculatorSpecies));

        private IContainer components;
        private DataGridView dataGridView1;
        private Button _cancelButton;
        private Button _okButton;
        private DataGridViewTextBoxColumn coefficientColumn;
       
        public StemDensityThinningGuideCoefficientsDialog(TreatmentModelControlTable.StemDensityThinningGuideSettings guideSettings)
        {
            InitializeComponent();
            // Edits go to the result of Clone, not to the argument, and the caller reads them back
            // through ThinningGuideSettings after OK.
            this._guideSettings = guideSettings.Clone();
            loadGrid();
        }
        public TreatmentModelControlTable.StemDensityThinningGuideSettings ThinningGuideSettings { get { return _guideSettings; } }


        // Init a standard grid (this we want to dynamically change when we create new columns)
        private void loadGrid()
        {
            // Init header column
            for (int i = 0; i < _spCount; i++)
            {
                // coefficientColumn already sits at index 0, so species i lands in column i+1.
                // Each added column also gets width 75 and no sorting through
                // dataGridView1_ColumnAdded, which is wired after coefficientColumn was added.
                dataGridView1.Columns.Add(_topHeaders[i], _topHeaders[i]);
            }

            // Setup rows
            int nRow = _guideSettings.GetNumberOfCoefficients();
            dataGridView1.Rows.Add(nRow);
            // Labels fill the frozen read-only first column. This row order must match the row
            // indices used in loadDataToGrid and loadBaSettingsFromDatagrid.
            dataGridView1.Rows[0].Cells[coefficientColumn.Index].Value = "Delta";
            dataGridView1.Rows[1].Cells[coefficientColumn.Index].Value = "Beta";
            dataGridView1.Rows[2].Cells[coefficientColumn.Index].Value = "Epsilon";
            dataGridView1.Rows[3].Cells[coefficientColumn.Index].Value = "LowerCurveCoeff";
            dataGridView1.Rows[4].Cells[coefficientColumn.Index].Value = "MinStemsLowerCurve";
            dataGridView1.Rows[5].Cells[coefficientColumn.Index].Value = "MinStemsUpperCurve";
            dataGridView1.Rows[6].Cells[coefficientColumn.Index].Value = "MaxStemsUpperCurve";


            loadDataToGrid();
            
            // Column 1 is the first editable cell, since column 0 holds the labels; with
            // EditOnEnter its editor opens at once.
            dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells[1];
        }

        private void loadDataToGrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                // Offset by one to skip the label column.
                int colIdx = i + 1;
                // Load the config
                // Convert to Thinning specific dto
                StemDensityThinningGuideCoefficients cfg = _guideSettings.GetConfiguration((BasalAreaCalculatorSpecies)i).Coefficients;
                dataGridView1.Rows[0].Cells[colIdx].Value = cfg.Delta;
                dataGridView1.Rows[1].Cells[colIdx].Value = cfg.Beta;
                dataGridView1.Rows[2].Cells[colIdx].Value = cfg.Epsilon;
                dataGridView1.Rows[3].Cells[colIdx].Value = cfg.LowerCurveCoeff;
                dataGridView1.Rows[4].Cells[colIdx].Value = cfg.MinStemsLowerCurve;
                dataGridView1.Rows[5].Cells[colIdx].Value = cfg.MinStemsUpperCurve;
                dataGridView1.Rows[6].Cells[colIdx].Value = cfg.MaxStemsUpperCurve;

            }

        }

        private void loadBaSettingsFromDatagrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                // Load the config
                StemDensityThinningGuideSpeciesConfiguration cfg = _guideSettings.GetConfiguration((BasalAreaCalculatorSpecies)i);
                for (int j = 0; j < 2; j++)
                {
                    StemDensityThinningGuideCoefficients coeff = cfg.Coefficients;
                    int colIdx = i + 1;
                    // Convert to Thinning specific dto
                    coeff.Delta = Convert.ToDouble(dataGridView1.Rows[0].Cells[colIdx].Value);
                    coeff.Beta = Convert.ToDouble(dataGridView1.Rows[1].Cells[colIdx].Value);
                    coeff.Epsilon = Convert.ToDouble(dataGridView1.Rows[2].Cells[colIdx].Value);
                    coeff.LowerCurveCoeff = Convert.ToDouble(dataGridView1.Rows[3].Cells[colIdx].Value);
                    coeff.MinStemsLowerCurve = Convert.ToDouble(dataGridView1.Rows[4].Cells[colIdx].Value);
                    coeff.MinStemsUpperCurve = Convert.ToDouble(dataGridView1.Rows[5].Cells[colIdx].Value);
                    coeff.MaxStemsUpperCurve = Convert.ToDouble(dataGridView1.Rows[6].Cells[colIdx].Value);
                }
            }
        }

        // Event handlers

        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {

        }

        private void dataGridView1_Paint(object sender, PaintEventArgs e)
        {
            
        }

        private void dataGridView1_Scroll(object sender, ScrollEventArgs e)
        {
            // Invalidates only the header strip, the display rectangle cut to the header height,
            // so the wrapped header text repaints after scrolling.
            Rectangle rtHeader = this.dataGridView1.DisplayRectangle;
            rtHeader.Height = this.dataGridView1.ColumnHeadersHeight;
            this.dataGridView1.Invalidate(rtHeader);
        }

        private void dataGridView1_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            e.Column.Width = 75;
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        private void dataGridView1_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            Rectangle rtHeader = this.dataGridView1.DisplayRectangle;
            rtHeader.Height = this.dataGridView1.ColumnHeadersHeight;
            this.dataGridView1.Invalidate(rtHeader);
        }

        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Eliminate all other values except digits, decimal separator, backspace and exponent characters
            var tx = e.Control as TextBox;
            // These text box columns edit through a TextBox, and the handler filters keys while a
            // cell is being edited.
            tx.KeyPress -= new KeyPressEventHandler(tx_KeyPress);
            tx.KeyPress += new KeyPressEventHandler(tx_KeyPress);
        }

        private void tx_KeyPress(object sender, KeyPressEventArgs e)
        {
            char _dec = _decimalSeparator;
            // Digits, the culture separator, backspace, and exponent and sign characters pass; any
            // other key is swallowed by setting Handled. The filter checks single keys only, so
            // text such as "1e" or "--" still reaches CellValidating, which refuses it.
            var allowed = new List<char> { _dec,(char)Keys.Back,'e','E','-','+' }; //Also allow scientific notation.
            if (!char.IsNumber(e.KeyChar) && !allowed.Contains(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            double d;
            // Column 0 holds read-only labels and a negative row index is the header, so neither
            // needs a number.
            if (e.ColumnIndex == 0 || e.RowIndex < 0 )
                return;
            if (!Double.TryParse(e.FormattedValue.ToString(), out d ))
            {
                MessageBox.Show("Column has invalid content.", Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Cancelling keeps focus in the cell until its text parses.
                e.Cancel = true;
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // Grid values go into the settings before DialogResult is set, because setting it ends
            // the modal dialog and the caller reads ThinningGuideSettings next.
            loadBaSettingsFromDatagrid();
            DialogResult = DialogResult.OK;
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StemDensityThinningGuideCoefficientsDialog));
            DataGridViewCellStyle headerCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle coefficientCellStyle = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.coefficientColumn = new DataGridViewTextBoxColumn();
            this._cancelButton = new Button();
            this._okButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            headerCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            headerCellStyle.BackColor = SystemColors.Control;
            headerCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            headerCellStyle.ForeColor = SystemColors.WindowText;
            headerCellStyle.SelectionBackColor = SystemColors.Highlight;
            headerCellStyle.SelectionForeColor = SystemColors.HighlightText;
            headerCellStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = headerCellStyle;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.coefficientColumn});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.NullValue = null;
            defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = defaultCellStyle;
            this.dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
            this.dataGridView1.CellValidating += new DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.ColumnAdded += new DataGridViewColumnEventHandler(this.dataGridView1_ColumnAdded);
            this.dataGridView1.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.dataGridView1_ColumnWidthChanged);
            this.dataGridView1.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            this.dataGridView1.Scroll += new ScrollEventHandler(this.dataGridView1_Scroll);
            this.dataGridView1.Paint += new PaintEventHandler(this.dataGridView1_Paint);
            // 
            // coefficientColumn
            // 
            coefficientCellStyle.BackColor = SystemColors.Control;
            this.coefficientColumn.DefaultCellStyle = coefficientCellStyle;
            this.coefficientColumn.Frozen = true;
            resources.ApplyResources(this.coefficientColumn, "coefficientColumn");
            this.coefficientColumn.Name = "coefficientColumn";
            this.coefficientColumn.ReadOnly = true;
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new EventHandler(this._cancelButton_Click);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new EventHandler(this._okButton_Click);
            // 
            // StemDensityThinningGuideCoefficientsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this.dataGridView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StemDensityThinningGuideCoefficientsDialog";
            this.Style = VisualStyle.Plain;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
