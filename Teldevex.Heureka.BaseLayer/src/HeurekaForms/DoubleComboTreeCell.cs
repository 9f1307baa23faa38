/*
 * A text-box grid cell that hosts a DoubleComboTreeEditingControl while editing. Unlike the plain
 * double-combo cell, it seeds the control from the cell's stored value, not from the formatted
 * value. Values are typed as strings, and new rows start with null.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DoubleComboTreeCell : DataGridViewTextBoxCell
    {
        public DoubleComboTreeCell()
            : base()
        {
            // Use the short date format.
            this.Style.Format = "d";
        }

        /// <summary>
        /// Convert.ToString turns a null stored value into an empty string, so a fresh row gives
        /// the control "" rather than null. Any other object is passed as its string form.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            (DataGridView.EditingControl as DoubleComboTreeEditingControl).Value = Convert.ToString(this.GetValue(rowIndex));
        }

        public override Type EditType
        {
            get
            {
                return typeof(DoubleComboTreeEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                return null;
            }
        }
    }
}
