/*
 * Presents a modal grid for editing the SKS thinning guide coefficients: six labelled rows, and
 * one before/after column pair for each BasalAreaCalculatorSpecies value. The constructor lays out
 * the columns and labels and then fills the cells through loadDataToGrid.
 * loadBaSettingsFromDatagrid writes them back only when OK is pressed, so cancelling keeps the
 * settings as they were loaded. Typing is filtered in tx_KeyPress, and
 * dataGridView1_CellValidating refuses a cell that does not parse as a double. The header band is
 * split: CellPainting draws Before/After in the lower half, and the Paint handler writes each
 * species name across its two columns in the upper half.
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
    public class SKSThinningGuideCoefficientsDialog : HeurekaForm
    {
        private System.ComponentModel.Container components = null;
        private DataGridView dataGridView1;
        private Button _cancelButton;
        private Button _okButton;
        private TreatmentModelControlTable.SKSThinningGuideSettings _guideSettings;

        private Label label1;
        private DataGridViewTextBoxColumn coefficientColumn;
        /// <summary>
        /// The enum fixes both the number of column pairs and their header text; species i uses
        /// column 1 + 2i for before and 2 + 2i for after.
        /// </summary>
        private int _spCount = Enum.GetValues(typeof(BasalAreaCalculatorSpecies)).Length;
        private string[] _topHeaders = Enum.GetNames(typeof(BasalAreaCalculatorSpecies));
        /// <summary>
        /// Captured once for the class, from the culture current at that time, and used only by the
        /// key filter.
        /// </summary>
        private static readonly char _decimalSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);


        /// <summary>
        /// Standard constructor.
        /// </summary>
        public SKSThinningGuideCoefficientsDialog(TreatmentModelControlTable.SKSThinningGuideSettings guideSettings)
        {
            InitializeComponent();

            // The grid edits the object returned by Clone, which is the same object
            // ThinningGuideSettings hands back.
            _guideSettings = guideSettings.Clone();
            loadGrid();
        }

        public TreatmentModelControlTable.SKSThinningGuideSettings ThinningGuideSettings
        {
            get { return _guideSettings; }
        }
        /// <summary>
        /// Species columns follow the designer's frozen, read-only label column at index 0.
        /// </summary>
        private void loadGrid()
        {

            for (int i = 0; i < _spCount; i++)
            {
                dataGridView1.Columns.Add(_topHeaders[i], "Before");
                dataGridView1.Columns.Add(_topHeaders[i], "After");
            }

            // The doubled height gives one half to the species name and the other half to
            // Before/After.
            dataGridView1.ColumnHeadersHeight = dataGridView1.ColumnHeadersHeight * 2;

            // The labels below index rows 0 to 5 directly, so the settings must report at least
            // six coefficients.
            int numCoefs = _guideSettings.GetNumberOfCoefficients();
            dataGridView1.Rows.Add(numCoefs);
            dataGridView1.Rows[0].Cells[coefficientColumn.Index].Value = "Constant";
            dataGridView1.Rows[1].Cells[coefficientColumn.Index].Value = "Site Index";
            dataGridView1.Rows[2].Cells[coefficientColumn.Index].Value = "Ln(Dom height)";
            dataGridView1.Rows[3].Cells[coefficientColumn.Index].Value = "Dom height";
            dataGridView1.Rows[4].Cells[coefficientColumn.Index].Value = "Southern Sweden x SI";
            dataGridView1.Rows[5].Cells[coefficientColumn.Index].Value = "Southern Sweden x SI x Dom height";

            loadDataToGrid();
            // Starts on the first editable cell, which EditOnEnter puts straight into edit mode.
            dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells[1];
        }
        /// <summary>
        /// Each row is tied to one field, in the same order as loadBaSettingsFromDatagrid: row 2
        /// holds CDominantHeight and row 3 holds CDominantHeight2. Casting the loop index to the
        /// enum expects values 0 to count - 1, so species 1 fills columns 3 and 4.
        /// </summary>
        private void loadDataToGrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                int col = 1 + i * 2;// the first species column: Index 1.
                SKSThinningGuideSpeciesConfiguration conf = _guideSettings.GetConfiguration((BasalAreaCalculatorSpecies)i);
                for (int j = 0; j < 2; j++) // 0 = before, 1 = after
                {
                    SKSThinningGuideCoefficients coefs = j == 0 ? conf.CoefficientsBefore : conf.CoefficientsAfter;
                    int c = j == 0 ? col : col + 1;

                    dataGridView1.Rows[0].Cells[c].Value = coefs.Constant;
                    dataGridView1.Rows[1].Cells[c].Value = coefs.CSiteIndex;
                    dataGridView1.Rows[2].Cells[c].Value = coefs.CDominantHeight;
                    dataGridView1.Rows[3].Cells[c].Value = coefs.CDominantHeight2;
                    dataGridView1.Rows[4].Cells[c].Value = coefs.CSouthernSwedenSi;
                    dataGridView1.Rows[5].Cells[c].Value = coefs.CSouthernSwedenSiOh;
                }
            }
        }
        private void loadBaSettingsFromDatagrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                int col = 1 + i * 2;// the first species column: Index 1.
                SKSThinningGuideSpeciesConfiguration conf = _guideSettings.GetConfiguration((BasalAreaCalculatorSpecies)i);
                for (int j = 0; j < 2; j++) // 0 = before, 1 = after
                {
                    SKSThinningGuideCoefficients coefs = j == 0 ? conf.CoefficientsBefore : conf.CoefficientsAfter;
                    int c = j == 0 ? col : col + 1;
                    coefs.Constant = Convert.ToDouble(dataGridView1.Rows[0].Cells[c].Value);
                    coefs.CSiteIndex = Convert.ToDouble(dataGridView1.Rows[1].Cells[c].Value);
                    coefs.CDominantHeight = Convert.ToDouble(dataGridView1.Rows[2].Cells[c].Value);
                    coefs.CDominantHeight2 = Convert.ToDouble(dataGridView1.Rows[3].Cells[c].Value);
                    coefs.CSouthernSwedenSi = Convert.ToDouble(dataGridView1.Rows[4].Cells[c].Value);
                    coefs.CSouthernSwedenSiOh = Convert.ToDouble(dataGridView1.Rows[5].Cells[c].Value);
                }
            }
        }

        /// <summary>
        /// For header cells right of the label column, only the lower half is painted, and Handled
        /// suppresses the default drawing so the upper half stays free for the species name.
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
        /// Steps over the before columns 1, 3, 5 ... and widens each header rectangle to cover its
        /// pair (75 + 73 = 148 pixels at the default width); the species name index is col / 2, so
        /// column 3 gives 1.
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
                using (SolidBrush foreBrush = new SolidBrush(dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor))
                using (StringFormat format = new StringFormat())
                {
                    e.Graphics.FillRectangle(backBrush, r1);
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
        /// Invalidates the upper half of the header so the species names follow the scrolled
        /// columns.
        /// </summary>
        private void dataGridView1_Scroll(object sender, ScrollEventArgs e)
        {
            Rectangle r1 = this.dataGridView1.DisplayRectangle;
            r1.Height = this.dataGridView1.ColumnHeadersHeight / 2;
            this.dataGridView1.Invalidate(r1);
        }

        /// <summary>
        /// Equal fixed widths keep the paired header aligned, and disabling sorting keeps each row
        /// on its coefficient.
        /// </summary>
        private void dataGridView1_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            e.Column.Width = 75;
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        /// <summary>
        /// A width change alters the span of the species label, so the top header half is
        /// repainted.
        /// </summary>
        private void dataGridView1_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            Rectangle r1 = this.dataGridView1.DisplayRectangle;
            r1.Height = this.dataGridView1.ColumnHeadersHeight / 2;
            this.dataGridView1.Invalidate(r1);

        }

        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Every added column is a text-box column, so the editing control is a TextBox, and
            // its key presses are routed to tx_KeyPress.
            TextBox tx = e.Control as TextBox;
            // Validate numeric entry for columns 1 and above...
            tx.KeyPress -= new KeyPressEventHandler(tx_KeyPress);
            tx.KeyPress += new KeyPressEventHandler(tx_KeyPress);
        }

        /// <summary>
        /// Digits, the decimal separator, backspace, e/E and signs pass; a badly ordered mix such
        /// as "1e" still gets through and is caught on validation.
        /// </summary>
        private void tx_KeyPress(object sender, KeyPressEventArgs e)
        {
            List<char> allowedChars = new List<char> { _decimalSeparator, '\b', 'e', 'E', '-', '+' };
            if (!(char.IsNumber(e.KeyChar) || allowedChars.Contains(e.KeyChar)))
                e.Handled = true;
        }

        /// <summary>
        /// Column 0 and the header row are exempt; a blank or unparsable cell triggers the warning,
        /// and setting Cancel keeps the user in that cell.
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
            // The grid is written back first, since assigning DialogResult ends a modal dialog.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SKSThinningGuideCoefficientsDialog));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this._cancelButton = new Button();
            this._okButton = new Button();
            this.label1 = new Label();
            this.coefficientColumn = new DataGridViewTextBoxColumn();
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
            dataGridViewCellStyle3.BackColor = SystemColors.Control;
            this.coefficientColumn.DefaultCellStyle = dataGridViewCellStyle3;
            this.coefficientColumn.Frozen = true;
            resources.ApplyResources(this.coefficientColumn, "coefficientColumn");
            this.coefficientColumn.Name = "coefficientColumn";
            this.coefficientColumn.ReadOnly = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this.dataGridView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SKSThinningGuideCoefficientsDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;

            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
