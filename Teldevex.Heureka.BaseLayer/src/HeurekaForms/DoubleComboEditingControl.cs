/*
 * Hosts the two combo boxes as a DataGridView editing control. The grid's value is the text of the
 * left box; the other one is reached through the control itself.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DoubleComboEditingControl : DoubleCombo, IDataGridViewEditingControl
    {
        private DataGridView dataGridView;
        private bool valueChanged;
        private int rowIndex;

        public string Value
        {
            get { return this.ComboLeft.Text; }
            set { this.ComboLeft.Text = value; }
        }

        public object EditingControlFormattedValue
        {
            get { return Value; }
            set
            {
                // Only strings are taken; other values leave the text as it is.
                if (value is string text)
                    Value = text;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Navigation keys stay with the control; the others go to the grid.
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    return false;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }
    }
}
