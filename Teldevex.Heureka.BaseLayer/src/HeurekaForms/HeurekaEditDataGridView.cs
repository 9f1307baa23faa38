/*
 * Subclasses DataGridView to swallow InvalidOperationException on current-cell moves and to send
 * the Delete key to RemoveSelectedRows, which callers can also invoke directly.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class HeurekaEditDataGridView : DataGridView
    {
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            try
            {
                return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
            }
            catch (InvalidOperationException)
            {
                // Returning true reports the move as successful even though the base call threw.
                return true;
            }
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            // Only whole-row selection triggers removal; selected cells alone fall through to the
            // base handler.
            if (!e.Handled && e.KeyCode == Keys.Delete && this.SelectedRows.Count > 0)
            {
                this.RemoveSelectedRows();
                e.Handled = true;
                return true;
            }
            else
            {
                return base.ProcessDataGridViewKey(e);
            }
        }

        public void RemoveSelectedRows()
        {
            // Walking SelectedRows backwards means each removal cannot shift entries still to be
            // visited.
            for (int i = this.SelectedRows.Count - 1; i >= 0; i--)
            {
                if (!this.SelectedRows[i].IsNewRow)
                    this.Rows.RemoveAt(this.SelectedRows[i].Index);
            }
        }
    }
}
