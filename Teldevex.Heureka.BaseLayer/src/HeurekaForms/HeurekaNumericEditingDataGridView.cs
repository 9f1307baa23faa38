/*
 * A grid of numbers. Its cells take only the keys of a number of the kind NumEditType names (a
 * minus too when AllowNegativeNumbers is set), and Ctrl+V pastes a block of tab-separated rows, as
 * copied from a spreadsheet, from the current cell on. When the block is longer than the grid and
 * AddAutomaticallyOnPaste is set, rows are added: by DataGridViewPaster where one is set (a bound
 * grid), else by the grid itself.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class HeurekaNumericEditingDataGridView : HeurekaDataGridView
    {
        private TextBox _editingTextBox;

        [DefaultValue(NumEditType.Double)]
        public NumEditType NumEditType { get; set; } = NumEditType.Double;

        [DefaultValue(false)]
        public bool AllowNegativeNumbers { get; set; }

        [DefaultValue(false)]
        public bool AddAutomaticallyOnPaste { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataGridViewPaster DataGridViewPaster { get; set; }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid reuses its editing text box, so the check is attached once per showing.
            if (_editingTextBox != null)
                _editingTextBox.KeyPress -= editingTextBox_KeyPress;
            _editingTextBox = e.Control as TextBox;
            if (_editingTextBox != null)
                _editingTextBox.KeyPress += editingTextBox_KeyPress;
            base.OnEditingControlShowing(e);
        }

        private void editingTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            NumEdit.KeyPressFilter(NumEditType, AllowNegativeNumbers)(sender, e);
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Control | Keys.V) && !IsCurrentCellInEditMode)
            {
                string text = Clipboard.GetText();
                if (!string.IsNullOrEmpty(text))
                    Paste(text);
                return true;
            }
            return base.ProcessDataGridViewKey(e);
        }

        /// <summary>
        /// Puts the rows of text, one value a tab, into the cells from the current cell on. Read-only
        /// cells, cells past the last column and values that are not numbers are passed over.
        /// </summary>
        public void Paste(string text)
        {
            string[] lines = text.TrimEnd('\r', '\n').Split('\n');
            int firstRow = CurrentCell == null ? 0 : CurrentCell.RowIndex;
            int firstColumn = CurrentCell == null ? 0 : CurrentCell.ColumnIndex;
            for (int line = 0; line < lines.Length; line++)
            {
                int rowIndex = firstRow + line;
                if (rowIndex >= dataRowCount())
                    addRow();
                if (rowIndex >= dataRowCount())
                    return;

                string[] values = lines[line].TrimEnd('\r').Split('\t');
                for (int i = 0; i < values.Length && firstColumn + i < ColumnCount; i++)
                {
                    DataGridViewCell cell = Rows[rowIndex].Cells[firstColumn + i];
                    if (!cell.ReadOnly)
                        setValue(cell, values[i].Trim());
                }
            }
        }

        private int dataRowCount()
        {
            return AllowUserToAddRows ? RowCount - 1 : RowCount;
        }

        private void addRow()
        {
            if (!AddAutomaticallyOnPaste)
                return;
            if (DataGridViewPaster != null)
                DataGridViewPaster.AddEmptyRow(this);
            else if (DataSource == null)
                Rows.Add();
        }

        private void setValue(DataGridViewCell cell, string text)
        {
            double number;
            text = InputHelper.ReplaceDecimalSeparator(text);
            if (!double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number))
                return;
            if (number < 0 && !AllowNegativeNumbers && !NumEdit.IsSigned(NumEditType))
                return;

            Type type = cell.ValueType == null ? null : Nullable.GetUnderlyingType(cell.ValueType) ?? cell.ValueType;
            if (type == null || type == typeof(object) || type == typeof(string))
                cell.Value = text;
            else
                cell.Value = Convert.ChangeType(number, type, CultureInfo.CurrentCulture);
        }
    }
}
