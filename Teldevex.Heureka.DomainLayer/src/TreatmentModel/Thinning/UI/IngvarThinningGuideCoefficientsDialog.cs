/*
 * Lets the user edit thinning guide coefficients for every species in one grid and, on OK, stores
 * them in a cloned settings object exposed through ThinningGuideSettings. The grid has a read-only
 * label column at index 0, then a Before and an After column per species; the rows are the
 * constant, site index and log dominant height coefficients. The header is doubled in height:
 * CellPainting draws the Before/After text in its lower half, and the grid's Paint handler draws
 * each species name across its column pair in the upper half. Scroll and ColumnWidthChanged
 * repaint that upper half. Key filtering and cell validation keep every edited cell parseable as a
 * double before OK reads the values back.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
    public partial class IngvarThinningGuideCoefficientsDialog : HeurekaForm
    {
        #region Fields
        /// <summary>
        /// Current culture's separator, the same culture double.TryParse in CellValidating uses, so
        /// the key filter and the parser agree.
        /// </summary>
        private static readonly char _decimalSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        private readonly TreatmentModelControlTable.IngvarThinningGuideSettings _guideSettings;
        /// <summary>
        /// Species count and names come from the same enum in declaration order; position i is cast
        /// back as (BasalAreaCalculatorSpecies)i when loading and saving.
        /// </summary>
        private readonly int _spCount = Enum.GetValues(typeof(BasalAreaCalculatorSpecies)).Length;
        private readonly string[] _topHeaders = Enum.GetNames(typeof(BasalAreaCalculatorSpecies));
        #endregion

        #region Constructor
        public IngvarThinningGuideCoefficientsDialog(TreatmentModelControlTable.IngvarThinningGuideSettings guideSettings)
        {
            InitializeComponent();
            // Editing works on the clone; the OK handler writes into it and the caller reads it
            // through ThinningGuideSettings.
            _guideSettings = guideSettings.Clone();
            loadGrid();
        }
        #endregion

        public TreatmentModelControlTable.IngvarThinningGuideSettings ThinningGuideSettings
        {
            get
            {
                return _guideSettings;
            }
        }

        #region private methods
        #region grid methods
        private void loadGrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                // Both columns of a species share the species name as column name; Before or After
                // is the header text shown in the lower band.
                dataGridView1.Columns.Add(_topHeaders[i], "Before");
                dataGridView1.Columns.Add(_topHeaders[i], "After");
            }

            // Make room for painted header top headers
            dataGridView1.ColumnHeadersHeight = dataGridView1.ColumnHeadersHeight * 2;

            int numberOfCoefficients = _guideSettings.GetNumberOfCoefficients();
            // Rows 0 to 2 are labelled, filled and read, so the settings must report at least
            // three coefficients.
            dataGridView1.Rows.Add(numberOfCoefficients);
            dataGridView1.Rows[0].Cells[coefficientColumn.Index].Value = "Constant";
            dataGridView1.Rows[1].Cells[coefficientColumn.Index].Value = "Site Index";
            dataGridView1.Rows[2].Cells[coefficientColumn.Index].Value = "Ln(Dom height)";

            loadDataToGrid();
            // Column 0 is read-only, so focus starts on the first species' Before constant.
            dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells[1];
        }

        private void loadDataToGrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                // Column 0 holds the labels, so species i occupies column 1+2i (before) and 2+2i
                // (after); for i = 2 that is columns 5 and 6.
                int index = 1 + i * 2;
                IngvarThinningGuideSpeciesConfiguration spConfig = _guideSettings.GetConfiguration((BasalAreaCalculatorSpecies)i);
                for (int j = 0; j < 2; j++)
                {
                    IngvarThinningGuideCoefficients c = (j == 0 ? spConfig.CoefficientsBefore : spConfig.CoefficientsAfter);
                    int colIndex = (j == 0 ? index : (index + 1));
                    dataGridView1.Rows[0].Cells[colIndex].Value = c.Constant;
                    dataGridView1.Rows[1].Cells[colIndex].Value = c.CSiteIndex;
                    dataGridView1.Rows[2].Cells[colIndex].Value = c.CDominantHeight;
                }
            }
        }

        /// <summary>
        /// Reverses loadDataToGrid with the same column mapping, writing into the configuration
        /// objects returned by the cloned settings.
        /// </summary>
        private void loadBaSettingsFromDatagrid()
        {
            for (int i = 0; i < _spCount; i++)
            {
                int index = 1 + i * 2;
                IngvarThinningGuideSpeciesConfiguration spConfig = _guideSettings.GetConfiguration((BasalAreaCalculatorSpecies)i);
                for (int j = 0; j < 2; j++)
                {
                    IngvarThinningGuideCoefficients c = (j == 0 ? spConfig.CoefficientsBefore : spConfig.CoefficientsAfter);
                    int colIndex = (j == 0 ? index : (index + 1));
                    c.Constant = Convert.ToDouble(dataGridView1.Rows[0].Cells[colIndex].Value);
                    c.CSiteIndex = Convert.ToDouble(dataGridView1.Rows[1].Cells[colIndex].Value);
                    c.CDominantHeight = Convert.ToDouble(dataGridView1.Rows[2].Cells[colIndex].Value);
                }
            }
        }

        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only column header cells after the label column are custom-painted; the label
            // column's header keeps its default full-height drawing.
            if (e.RowIndex == -1 && e.ColumnIndex > coefficientColumn.Index)
            {
                Rectangle rect = e.CellBounds;
                // Background and Before/After text go in the lower half only, leaving the upper
                // half for the species names drawn in dataGridView1_Paint.
                rect.Y += (e.CellBounds.Height / 2) + 0;
                rect.Height = e.CellBounds.Height / 2;
                e.PaintBackground(rect, true);
                e.PaintContent(rect);
                e.Handled = true;
            }
        }

        private void dataGridView1_Paint(object sender, PaintEventArgs e)
        {
            // Visits the Before column of each species, i = 1, 3, 5 and so on; i / 2 gives the
            // species index, so i = 5 gives species 2.
            int col = (_spCount * 2) + 1;
            for (int i = 1; i < col; i += 2)
            {
                Rectangle rect = dataGridView1.GetCellDisplayRectangle(i, -1, true);
                rect.X += 1;
                rect.Y += 1;
                int w = rect.Width;
                // Widens the rectangle by the column's own width less 2 pixels so the name spans
                // both columns of the pair. This relies on both columns being equally wide, which
                // ColumnAdded sets to 75.
                rect.Width += (w - 2);
                // Upper half of the doubled header, kept 2 pixels inside its border.
                rect.Height = (rect.Height / 2) - 2;

                using (SolidBrush backBrush = new SolidBrush(dataGridView1.ColumnHeadersDefaultCellStyle.BackColor))
                {
                    e.Graphics.FillRectangle(backBrush, rect);
                }

                using (StringFormat sf = new StringFormat())
                using (SolidBrush foreBrush = new SolidBrush(dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor))
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;

                    e.Graphics.DrawString(_topHeaders[i / 2], dataGridView1.ColumnHeadersDefaultCellStyle.Font, foreBrush, rect, sf);
                }
            }
        }

        private void dataGridView1_Scroll(object sender, ScrollEventArgs e)
        {
            var displayRectangle = dataGridView1.DisplayRectangle;
            // Scrolling moves the spanning species names, so only the upper header band is
            // repainted to redraw them at their new positions.
            displayRectangle.Height = dataGridView1.ColumnHeadersHeight / 2;
            dataGridView1.Invalidate(displayRectangle);
        }

        private void dataGridView1_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            // A fixed width keeps each species' pair equal for the spanning header; sorting is off
            // so clicking a header cannot reorder the coefficient rows.
            e.Column.Width = 75;
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        private void dataGridView1_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            Rectangle displayRectangle = dataGridView1.DisplayRectangle;
            // A width change moves where the spanning names belong, so the upper header band is
            // repainted.
            displayRectangle.Height = dataGridView1.ColumnHeadersHeight / 2;
            dataGridView1.Invalidate(displayRectangle);
        }
        #endregion

        #region editing control methods
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            TextBox tx = e.Control as TextBox;
            tx.KeyPress -= tx_KeyPress;
            tx.KeyPress += tx_KeyPress;
        }

        private void tx_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Allows only: digits, backspace, the decimal separator, exponent letters and signs
            var forbidden = new System.Collections.Generic.List<char>() { _decimalSeparator, (char)Keys.Back, 'e', 'E', '-', '+' };
            // Char.IsNumber characters and the listed ones pass; all others are swallowed. The
            // order of characters, such as a single separator, is left to CellValidating.
            if (!Char.IsNumber(e.KeyChar) && !forbidden.Contains(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Skips the label column and header cells.
            if (e.ColumnIndex == 0 || e.RowIndex < 0)
            {
                return;
            }
            double val;
            if (double.TryParse(e.FormattedValue.ToString(), out val) == false)
            {
                MessageBox.Show("Column has invalid content.",
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                // Cancelling keeps the user in the cell until the text parses, so OK only ever
                // reads numeric content.
                e.Cancel = true;
            }
        }
        #endregion
        #endregion

        #region event handlers
        private void _okButton_Click(object sender, EventArgs e)
        {
            // Grid values go into the settings before the result is set, because setting
            // DialogResult closes the modal dialog.
            loadBaSettingsFromDatagrid();

            DialogResult = DialogResult.OK;
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        #endregion
    }
}
