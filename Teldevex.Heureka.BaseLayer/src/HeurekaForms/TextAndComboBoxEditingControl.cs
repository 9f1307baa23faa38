/*
 * Hosts a TextAndComboBoxControl in a DataGridView cell by implementing
 * IDataGridViewEditingControl. Values go in and out as a TextEnumComboBox object, which the
 * constructor builds once from the control's text and its enum combo box. The getter copies the
 * current text into that object before returning it, so the grid always gets the same instance.
 * Incoming text has its decimal separator replaced through InputHelper before it becomes the
 * control's text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class TextAndComboBoxEditingControl : TextAndComboBoxControl, IDataGridViewEditingControl
    {
        DataGridView dataGridView;
        private bool valueChanged = false;
        int rowIndex;
        private TextEnumComboBox _textComboBox;
        private event EventHandler _onValueChanged;

        public TextAndComboBoxEditingControl()
        {
            // Built once and reused, so every read of the formatted value returns this same
            // instance.
            _textComboBox = new TextEnumComboBox(this.Text, this.EnumComboBox);
        }

        #region IDataGridViewEditingControl Members

        public object EditingControlFormattedValue
        {
            get
            {
                // Copies in the text as it is now, so the returned object carries what is
                // currently typed and not the text captured in the constructor.
                _textComboBox.Text = this.Text;
                return _textComboBox;
            }
            set
            {
                TextEnumComboBox o = value as TextEnumComboBox;
                if (o != null)
                {
                    // The incoming object's Text is overwritten as well, so the caller's object
                    // also holds the converted text.
                    o.Text = Teldevex.Heureka.BaseLayer.Utilities.InputHelper.ReplaceDecimalSeparator(o.Text);
                    this.Text = o.Text;
                }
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
        /// Arrow, Home, End and paging keys return true, so the control keeps them. All other keys
        /// return false and are left to the grid.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;

                default:
                    return false;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        /// <summary>
        /// Returning false keeps the control where it is when the value changes.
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

        /// <summary>
        /// OnValueChanged sets this flag to true; the grid can read it and reset it through the
        /// setter.
        /// </summary>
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

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        /// <summary>
        /// EditingControlDataGridView must already be set, because it is used here without a null
        /// check.
        /// </summary>
        protected void OnValueChanged(EventArgs eventargs)
        {
            // Notify the DataGridView that the contents of the cell have changed.
            valueChanged = true;
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            if (_onValueChanged != null)
            {
                _onValueChanged(this, eventargs);
            }
        }
        /// <summary>
        /// Handlers added here go to a private delegate that only OnValueChanged invokes, not to
        /// the inherited event.
        /// </summary>
        public new event EventHandler ValueChanged
        {
            add
            {
                _onValueChanged += value;
            }
            remove
            {
                _onValueChanged -= value;
            }
        }


        #endregion
    }
}
