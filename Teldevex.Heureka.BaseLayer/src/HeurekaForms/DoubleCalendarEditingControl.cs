/*
 * Hosts the two date pickers as a DataGridView editing control. The grid exchanges a single
 * formatted value with it, and that value maps only to the left picker. The right picker is
 * reached through DateTo, and DateFrom is a second view of the left picker. Dates travel as
 * short-date strings in the current culture in both directions.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DoubleCalendarEditingControl : DoubleCalendar, IDataGridViewEditingControl
    {
        DataGridView dataGridView;
        /// <summary>
        /// Set when either picker's date changes, or to whatever the grid last assigned through EditingControlValueChanged.
        /// </summary>
        private bool valueChanged = false;
        int rowIndex;

        public DoubleCalendarEditingControl(): base()
        {
            // Short format shows the date only, matching the cell's "d" format.
            this.dateTimePickerLeft.Format = DateTimePickerFormat.Short;
            this.dateTimePickerRight.Format = DateTimePickerFormat.Short;
            this.dateTimePickerLeft.ValueChanged += new EventHandler(picker_ValueChanged);
            this.dateTimePickerRight.ValueChanged += new EventHandler(picker_ValueChanged);
        }

        private void picker_ValueChanged(object sender, EventArgs e)
        {
            valueChanged = true;
            if (dataGridView != null)
            {
                dataGridView.NotifyCurrentCellDirty(true);
            }
        }

        public object DateTo
        {
            get
            {
                // The time of day is dropped from the returned string.
                return this.dateTimePickerRight.Value.ToShortDateString();
            }
            set
            {
                // Only strings are applied, parsed with the current culture; other types are
                // ignored, and text that is not a date makes DateTime.Parse throw FormatException.
                if (value is String)
                {
                    this.dateTimePickerRight.Value = DateTime.Parse((string)value);
                }
            }
        }

        public object DateFrom
        {
            get
            {
                return this.dateTimePickerLeft.Value.ToShortDateString();
            }
            set
            {
                if (value is String)
                {
                    this.dateTimePickerLeft.Value = DateTime.Parse((string)value);
                }
            }
        }

        // Implements the IDataGridViewEditingControl.EditingControlFormattedValue 
        // property.
        public object EditingControlFormattedValue
        {
            get
            {
                // The grid's single value is the start date; the end date never reaches the cell
                // through this property.
                return this.dateTimePickerLeft.Value.ToShortDateString();
            }
            set
            {
                if (value is String)
                {
                    this.dateTimePickerLeft.Value = DateTime.Parse((string)value);
                }
            }
        }

        // Implements the IDataGridViewEditingControl.
        // GetEditingControlFormattedValue method.
        public object GetEditingControlFormattedValue(
            DataGridViewDataErrorContexts context)
        {
                    // The context is ignored; formatting, parsing and error contexts all get the
                    // same string.
                    return EditingControlFormattedValue;
        }

        // Implements the IDataGridViewEditingControl
        // .ApplyCellStyleToEditingControl method.
        public void ApplyCellStyleToEditingControl(
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Cell colours go to the drop-down calendars of both pickers, not to their date text.
            this.Font = dataGridViewCellStyle.Font;
            this.dateTimePickerLeft.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            this.dateTimePickerLeft.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
            this.dateTimePickerRight.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            this.dateTimePickerRight.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        // Implements the IDataGridViewEditingControl
        // .EditingControlRowIndex property.
        public int EditingControlRowIndex
        {
            get
            {
                return rowIndex;
            }
            set
            {
                // The row being edited, as assigned by the grid.
                rowIndex = value;
            }
        }

        // Implements the IDataGridViewEditingControl.EditingControlWantsInputKey method.
        public bool EditingControlWantsInputKey(
            Keys key, bool dataGridViewWantsInputKey)
        {
            // Navigation keys stay with the picker, so moving within a date does not move the
            // grid's current cell; for other keys, returning false leaves them to the grid.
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

        // Implements the IDataGridViewEditingControl
        // .PrepareEditingControlForEdit method.
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // No preparation needs to be done.
        }

        // Implements the IDataGridViewEditingControl
        // .RepositionEditingControlOnValueChange property.
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                // The control keeps its size and place when the value changes.
                return false;
            }
        }

        // Implements the IDataGridViewEditingControl
        // .EditingControlDataGridView property.
        public DataGridView EditingControlDataGridView
        {
            get
            {
                return dataGridView;
            }
            set
            {
                dataGridView = value;
            }
        }

        // Implements the IDataGridViewEditingControl
        // .EditingControlValueChanged property.
        public bool EditingControlValueChanged
        {
            get
            {
                return valueChanged;
            }
            set
            {
                valueChanged = value;
            }
        }

        // Implements the IDataGridViewEditingControl
        // .EditingPanelCursor property.
        public Cursor EditingPanelCursor
        {
            get
            {
                // The editing panel around the control uses this control's own cursor.
                return base.Cursor;
            }
        }
    }
}
