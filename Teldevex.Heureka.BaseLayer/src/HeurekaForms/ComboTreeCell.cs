/*
 * A text box cell that edits through ComboTreeEditingControl and declares TreeView as its value
 * type, so the cell's value is a tree object rather than text; rows added by the grid start with
 * no value.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ComboTreeCell : DataGridViewTextBoxCell
    {
        public ComboTreeCell()
        {
            base.Style.Format = "d";
        }

        public override void InitializeEditingControl(int rowIndex,
            object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue,
                dataGridViewCellStyle);
            _ = DataGridView.EditingControl;
        }

        public override Type EditType
        {
            get
            {
                // Return the type of the editing control that ComboTreeCell uses.
                return typeof(ComboTreeEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                // Return the type of the value that ComboTreeCell contains.
                return typeof(System.Windows.Forms.TreeView);
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                // New rows start with a null value, so their cells show nothing until a tree is
                // set.
                return null;
            }
        }
    }
}
