/*
 * Provides a two-date user control and a DataGridView editing control built on it. The editing
 * control sets both pickers to short date format and hooks their ValueChanged events. Any change
 * raises the changed flag and tells the grid the current cell is dirty, so the grid treats the
 * cell as edited. The grid reads and writes only the left picker through the formatted value; the
 * right date is reached only through DateTo.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public partial class DoubleCalendar : UserControl
    {
        public DoubleCalendar()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Holds the grid and row index that the grid assigns while this control hosts an edit; the
    /// interface members below only store and return them.
    /// </summary>
    public class DoubleCalendarEditingControl : DoubleCalendar, IDataGridViewEditingControl
    {
        DataGridView dataGridView;
        private bool valueChanged = false;
        int rowIndex;

        /// <summary>
        /// The base DoubleCalendar constructor runs first and calls InitializeComponent, so the
        /// designer's pickers already exist when this body sets their format and attaches handlers.
        /// </summary>
        public DoubleCalendarEditingControl()
        {
            this.dateTimePickerLeft.Format = DateTimePickerFormat.Short;
            this.dateTimePickerRight.Format = DateTimePickerFormat.Short;
            this.dateTimePickerLeft.ValueChanged += new EventHandler(OnPickerValueChanged);
            this.dateTimePickerRight.ValueChanged += new EventHandler(OnPickerValueChanged);
        }

        /// <summary>
        /// Before the grid has set EditingControlDataGridView, only the flag is raised. Once the
        /// grid is set, NotifyCurrentCellDirty(true) marks the current cell as changed.
        /// </summary>
        private void OnPickerValueChanged(object sender, EventArgs e)
        {
            valueChanged = true;
            if (dataGridView != null)
            {
                dataGridView.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Reads the right picker's date in the current culture's short date format. A write
        /// accepts only a string, parsed with DateTime.Parse, which throws on text it cannot parse.
        /// Any other type, null included, is ignored.
        /// </summary>
        public object DateTo
        {
            get
            {
                return this.dateTimePickerRight.Value.ToShortDateString();
            }
            set
            {
                if (value is String)
                {
                    this.dateTimePickerRight.Value = DateTime.Parse((string)value);
                }
            }
        }

        /// <summary>
        /// Same contract as DateTo, applied to the left picker.
        /// </summary>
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


        #region IDataGridViewEditingControl Members

        /// <summary>
        /// Reads and writes the left picker exactly as DateFrom does, so the value the grid takes
        /// holds only the start date.
        /// </summary>
        public object EditingControlFormattedValue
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

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>
        /// The font is applied to the whole control; the colours go only to each picker's drop-down
        /// calendar.
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.dateTimePickerLeft.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            this.dateTimePickerLeft.CalendarMonthBackground = dataGridViewCellStyle.BackColor;

            this.dateTimePickerRight.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            this.dateTimePickerRight.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public int EditingControlRowIndex
        {
            get
            {
                return rowIndex;
            }
            set
            {
                rowIndex = value;
            }
        }

        /// <summary>
        /// Masking with Keys.KeyCode drops the modifiers, so Shift+Left counts as Left and stays
        /// with the picker. Every other key, such as Tab or Enter, returns false and is left to the
        /// grid, whatever dataGridViewWantsInputKey says.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Let the DateTimePicker handle the keys listed.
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
            // No preparation needs to be done.
        }

        /// <summary>
        /// False, so the grid does not reposition the control when its value changes.
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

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

        public bool EditingControlValueChanged
        {
            get
            {
                // The grid sets and clears this flag. A change in either picker also raises it.
                return valueChanged;
            }
            set
            {
                valueChanged = value;
            }
        }

        /// <summary>
        /// Uses the control's own cursor over the editing panel.
        /// </summary>
        public Cursor EditingPanelCursor
        {
            get
            {
                return base.Cursor;
            }
        }

        #endregion
    }
}
