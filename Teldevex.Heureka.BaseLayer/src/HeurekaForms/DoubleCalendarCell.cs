/*
 * A text cell that shows a DateTime in short date form and tells the grid to edit it with
 * DoubleCalendarEditingControl.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DoubleCalendarCell : DataGridViewTextBoxCell
    {

        public DoubleCalendarCell()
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
        }

        /// <summary>
        /// The grid creates or reuses one control of this type when editing starts.
        /// </summary>
        public override Type EditType
        {
            get
            {
                // Return the type of the editing contol that  CalendarCell uses.
                return typeof(DoubleCalendarEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                // Return the type of the value that  CalendarCell contains.
                return typeof(DateTime);
            }
        }

        /// <summary>
        /// The timestamp includes the time of day, though only the date is displayed.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get
            {
                // Use the current date and time as the default value.
                return DateTime.Now;
            }
        }
    }
}
