/*
 * A DataGridView text box cell whose editing is done by ComboTreeEditingControl, with a value
 * typed as a TreeView rather than text.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ComboTreeCell : DataGridViewTextBoxCell
    {
        public ComboTreeCell()
            : base()
        {
            // Use the short date format.
            this.Style.Format = "d";
        }

        public override void InitializeEditingControl(int rowIndex, object
            initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue,
                dataGridViewCellStyle);
            ComboTreeEditingControl ctl =
                this.DataGridView.EditingControl as ComboTreeEditingControl;
        }

        /// <summary>
        /// The grid reads this type to create or reuse the control it hosts when the cell enters
        /// edit mode.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(ComboTreeEditingControl);
            }
        }

        /// <summary>
        /// The grid uses this type for the cell's value, so it holds a TreeView object.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return typeof(TreeView);
            }
        }

        /// <summary>
        /// New rows start with no tree, so the cell's value is null until one is assigned.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get
            {
                return null;
            }
        }
    }
}
