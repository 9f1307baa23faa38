/*
 * A text-box grid cell whose EditType makes the grid host a DoubleComboEditingControl while
 * editing. When an edit starts, the cell hands that control the formatted starting value as a
 * string. Cell values are typed as strings, and new rows start with null.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DoubleComboCell : DataGridViewTextBoxCell
    {
        public DoubleComboCell()
            : base()
        {
            // Use the short date format.
            this.Style.Format = "d";
        }

        /// <summary>
        /// Runs the base setup first and then passes the formatted value. A formatted value that is
        /// not a string reaches the control as null because of the as cast.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            (DataGridView.EditingControl as DoubleComboEditingControl).Value = initialFormattedValue as string;
        }

        public override Type EditType
        {
            get
            {
                return typeof(DoubleComboEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Null, so a new row shows an empty cell until the user edits it.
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
