/*
 * Shows a modal grid for editing polynomial thinning guide coefficients, with one row per
 * coefficient and a before/after column pair for each BasalAreaCalculatorSpecies value. The
 * constructor builds the columns and row labels, then loadDataToGrid copies the settings into the
 * cells. Only the OK button runs loadBaSettingsFromDatagrid to write the cells back, so Cancel
 * leaves the settings object as loaded. Key filtering in tx_KeyPress and parsing in
 * dataGridView1_CellValidating keep edited cells readable as doubles before they are read back.
 * The two-level header is drawn in two passes: CellPainting fills the lower half of each header
 * cell, and the grid's Paint handler draws species names across each column pair in the upper
 * half.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
    public class PolynomialThinningGuideCoefficientsDialog : HeurekaForm
    {
        private System.ComponentModel.Container components = null;
        private DataGridView dataGridView1;
        private Button _cancelButton;
        private Button _okButton;
        private TreatmentModelControlTable.PolynomialThinningGuideSettings _guideSettings;

        private Label label1;
        private DataGridViewTextBoxColumn coefficientColumn;
        /// <summary>
        /// Species count and names come from the enum in declaration order; species i owns grid
        /// column 1 + 2i for before and 2 + 2i for after.
        /// </summary>
        private int _spCount = Enum.GetValues(typeof(BasalAreaCalculatorSpecies)).Length;
        private string[] _topHeaders = Enum.GetNames(typeof(BasalAreaCalculatorSpecies));
        /// <summary>
        /// Read once, when the class is first used, so the accepted separator follows the culture
        /// at that moment.
        /// </summary>
        private static readonly char _decimalSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);


        /// <summary>
        /// Standard constructor.
        /// </summary>
        public PolynomialThinningGuideCoefficientsDialog(TreatmentModelControlTable.PolynomialThinningGuideSettings guideSettings)
        {
            InitializeComponent();

            // All reads and writes go to the object returned by Clone, and ThinningGuideSettings
            // exposes that same object to the caller.
            _guideSettings = guideSettings.Clone();
            loadGrid();
        }

        public TreatmentModelControlTable.PolynomialThinningGuideSettings ThinningGuideSettings
        {
            get { return _guideSettings; }
        }
        /// <summary>
        /// Column 0 is the designer's frozen, read-only label column, so the species columns are
        /// appended after it.
        /// </summary>
        private void loadGrid()
        {

            for (int i = 0; i < _spCount; i++)
            {
                dataGridView1.Columns.Add(_topHeaders[i], "Before");
                dataGridView1.Columns.Add(_topHeaders[i], "After");
            }

            // Doubling the header height makes room for the species name row above the
            // Before/After row.
            dataGridView1.ColumnHeadersHeight = dataGridView1.ColumnHeadersHeight * 2;

            // At least three coefficients are needed, because rows 0 to 2 are labelled without a
            // check.
            int numCoefs = _guideSettings.GetNumberOfCoefficients();
            dataGridView1.Rows.Add(numCoefs);
            dataGridView1.Rows[0].Cells[coefficientColumn.Index].Value = "Constant";
            dataGridView1.Rows[1].Cells[coefficientColumn.Index].Value = "Site Index";
            dataGridView1.Rows[2].Cells[coefficientColumn.Index].Value = "Dom height";
            // The remaining rows are dominant height powers starting at 2; for example, 5
            // coefficients give rows 3 and 4, labelled "Dom height ^2" and "Dom height ^3".
            int numDomHeightPows = numCoefs - 3;

            for (int i = 0; i < numDomHeightPows; i++)
            {
                dataGridView1.Rows[3 + i].Cells[coefficientColumn.Index].Value = string.Format("Dom height ^{0}", i + 2);
            }
            loadDataToGrid();
            // Selects the first editable cell; with EditOnEnter this opens it for editing.
            dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells[1];
        }
        /// <summary>
        /// Walks species by casting the loop index to the enum, so the enum values are expected to
        /// run from 0 to count - 1; species 2 maps to column 5 for before and column 6 for after.
        /// </summary>
        private void loadDataToGrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                int col = 1 + i * 2;// the first species column: Index 1.
                PolynomialThinningGuideSpeciesConfiguration conf = _guideSettings.GetConfiguration((BasalAreaCalculatorSpecies)i);
                for (int j = 0; j < 2; j++) // 0 = before, 1 = after
                {
                    PolynomialThinningGuideCoefficients coefs = j == 0 ? conf.CoefficientsBefore : conf.CoefficientsAfter;
                    int c = j == 0 ? col : col + 1;

                    dataGridView1.Rows[0].Cells[c].Value = coefs.Constant;
                    dataGridView1.Rows[1].Cells[c].Value = coefs.CSiteIndex;
                    dataGridView1.Rows[2].Cells[c].Value = coefs.CDominantHeight;
                    // Power coefficient k lands in row 3 + k, so the array may be no longer than
                    // the coefficient count minus three.
                    for (int k =0; k < coefs.DominantHeightPowerCoefficients.Length; k++)
                    {
                        dataGridView1.Rows[3 + k].Cells[c].Value = coefs.DominantHeightPowerCoefficients[k];
                    }
                }
            }
        }
        private void loadBaSettingsFromDatagrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                int col = 1 + i * 2;// the first species column: Index 1.
                PolynomialThinningGuideSpeciesConfiguration conf = _guideSettings.GetConfiguration((BasalAreaCalculatorSpecies)i);
                for (int j = 0; j < 2; j++) // 0 = before, 1 = after
                {
                    PolynomialThinningGuideCoefficients coefs = j == 0 ? conf.CoefficientsBefore : conf.CoefficientsAfter;
                    int c = j == 0 ? col : col + 1;
                    coefs.Constant = Convert.ToDouble(dataGridView1.Rows[0].Cells[c].Value);
                    coefs.CSiteIndex = Convert.ToDouble(dataGridView1.Rows[1].Cells[c].Value);
                    coefs.CDominantHeight = Convert.ToDouble(dataGridView1.Rows[2].Cells[c].Value);
                    for (int k = 0; k < coefs.DominantHeightPowerCoefficients.Length; k++)
                    {
                        coefs.DominantHeightPowerCoefficients[k] = Convert.ToDouble(dataGridView1.Rows[3 + k].Cells[c].Value);
                    }
                }
            }
        }

        /// <summary>
        /// Paints only the lower half of every species header cell, leaving the upper half for the
        /// name drawn by dataGridView1_Paint; setting Handled stops the default full-height
        /// painting.
        /// </summary>
        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            int firstColIndex = coefficientColumn.Index;

            if (e.RowIndex == -1 && e.ColumnIndex > firstColIndex)
            {
                Rectangle r2 = e.CellBounds;
                r2.Y += e.CellBounds.Height / 2;
                r2.Height = e.CellBounds.Height / 2;
                e.PaintBackground(r2, true);
                e.PaintContent(r2);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Visits the before column of each pair (1, 3, 5, ...) and stretches its header rectangle
        /// across both columns, so with 75-pixel columns the width grows by 73 to 148; col / 2
        /// turns the column into the species index, so column 5 gives 2.
        /// </summary>
        private void dataGridView1_Paint(object sender, PaintEventArgs e)
        {
            int endCol = _spCount * 2 + 1;
            for (int col = 1; col < endCol; col += 2)
            {
                Rectangle r1 = dataGridView1.GetCellDisplayRectangle(col, -1, true);
                r1.X += 1;
                r1.Y += 1;
                int w1 = r1.Width;
                r1.Width += (w1 - 2);
                r1.Height = r1.Height / 2 - 2;
                using (SolidBrush backBrush = new SolidBrush(dataGridView1.ColumnHeadersDefaultCellStyle.BackColor))
                    e.Graphics.FillRectangle(backBrush, r1);
                using (StringFormat format = new StringFormat())
                using (SolidBrush foreBrush = new SolidBrush(dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor))
                {
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(_topHeaders[col / 2],
                        dataGridView1.ColumnHeadersDefaultCellStyle.Font,
                        foreBrush,
                        r1, format);
                }
            }
        }

        /// <summary>
        /// Scrolling moves the column pairs, so the top half of the header band is invalidated and
        /// the species names are redrawn.
        /// </summary>
        private void dataGridView1_Scroll(object sender, ScrollEventArgs e)
        {
            Rectangle r1 = this.dataGridView1.DisplayRectangle;
            r1.Height = this.dataGridView1.ColumnHeadersHeight / 2;
            this.dataGridView1.Invalidate(r1);
        }

        /// <summary>
        /// Fixed width and no sorting: row order carries the meaning of each coefficient, and the
        /// paired header draws double the width of the first column.
        /// </summary>
        private void dataGridView1_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            e.Column.Width = 75;
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        /// <summary>
        /// Same redraw as on scroll, because the species label width follows the column width.
        /// </summary>
        private void dataGridView1_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            Rectangle r1 = this.dataGridView1.DisplayRectangle;
            r1.Height = this.dataGridView1.ColumnHeadersHeight / 2;
            this.dataGridView1.Invalidate(r1);

        }

        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Columns created with Columns.Add are text-box columns, so the editing control here
            // is a TextBox whose keys go to tx_KeyPress.
            TextBox tx = e.Control as TextBox;
            // Validate numeric entry for columns 1 and above...
            tx.KeyPress -= new KeyPressEventHandler(tx_KeyPress);
            tx.KeyPress += new KeyPressEventHandler(tx_KeyPress);
        }

        /// <summary>
        /// Lets through digits, the culture's decimal separator, backspace, exponent letters and
        /// signs; the order of these characters is not checked here and is left to CellValidating.
        /// </summary>
        private void tx_KeyPress(object sender, KeyPressEventArgs e)
        {
            List<char> allowedChars = new List<char> { _decimalSeparator, '\b', 'e', 'E', '-', '+' };
            if (!(char.IsNumber(e.KeyChar) || allowedChars.Contains(e.KeyChar)))
                e.Handled = true;
        }

        /// <summary>
        /// Skips the label column and the header row; any other text, including an empty cell, must
        /// parse as a double in the current culture, or the message is shown and Cancel keeps focus
        /// in the cell.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == 0 || e.RowIndex < 0)
                return;
            double val;

            if (!double.TryParse(e.FormattedValue.ToString(), out val))
            {
                MessageBox.Show("Column has invalid content.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                e.Cancel = true;
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // Cells are copied into the settings before DialogResult is set, because setting it
            // closes the dialog when it is shown with ShowDialog.
            loadBaSettingsFromDatagrid();
            this.DialogResult = DialogResult.OK;
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolynomialThinningGuideCoefficientsDialog));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.coefficientColumn = new DataGridViewTextBoxColumn();
            this._cancelButton = new Button();
            this._okButton = new Button();
            this.label1 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
     
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;

            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.BottomCenter;


            dataGridViewCellStyle1.BackColor = SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;

            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.coefficientColumn });
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle2.NullValue = null;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            
          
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
            dataGridViewCellStyle3.BackColor = SystemColors.Control;
            this.coefficientColumn.DefaultCellStyle = dataGridViewCellStyle3;
            this.coefficientColumn.Frozen = true;
            resources.ApplyResources(this.coefficientColumn, "coefficientColumn");
            this.coefficientColumn.Name = "coefficientColumn";
            this.coefficientColumn.ReadOnly = true;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
      
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this.dataGridView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PolynomialThinningGuideCoefficientsDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;

            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
