/*
 * A drop-down tree used as a DataGridView editing control whose value is the TreeView object
 * itself rather than text. Value first points at the control's own TreeView and is replaced only
 * when the grid assigns another TreeView through EditingControlFormattedValue, and the grid reads
 * the same object back. Arrow and paging keys stay with the tree, while all others go to the grid.
 * OnValueChanged flags the edit, marks the grid's current cell dirty and raises ValueChanged,
 * whose handlers are kept separately for each instance.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ComboTreeEditingControl : ComboBoxTree, IDataGridViewEditingControl
    {
        private DataGridView dataGridView;
        private bool valueChanged;
        private int rowIndex;
        private TreeView _value;
        /// <summary>
        /// Per instance, so a handler added through an instance is raised only by that instance's
        /// OnValueChanged.
        /// </summary>
        private event EventHandler _onValueChanged;

        public ComboTreeEditingControl()
        {
            // The value starts as the control's own tree, so a read before any assignment returns
            // that tree.
            _value = this.TreeView;
        }

        public TreeView Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        #region IDataGridViewEditingControl members
        public object EditingControlFormattedValue
        {

            get
            {
                return this.Value;
            }

            set
            {
                // Values that are not a TreeView, null included, are ignored and Value keeps its
                // previous tree.
                if (value is TreeView setCmbMultiValue)
                    Value = setCmbMultiValue;
            }
        }

        public object GetEditingControlFormattedValue(
            DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Only the font is taken from the cell style; colours stay as ComboBoxTree sets them.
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

        public bool EditingControlWantsInputKey(
            Keys key, bool dataGridViewWantsInputKey)
        {
            //Let the tree control handle the keys listed.
            switch (key & Keys.KeyCode)
            {
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Down:
                case Keys.Up:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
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
                return valueChanged;
            }
            set
            {
                valueChanged = value;
            }
        }

        public Cursor EditingPanelCursor
        {
            get
            {
                return base.Cursor;
            }
        }
        #endregion
        protected void OnValueChanged(EventArgs eventargs)
        {
            valueChanged = true;
            // Needs EditingControlDataGridView to be set, and marking the cell dirty makes the
            // grid commit the edit.
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);

            _onValueChanged?.Invoke(this, eventargs);
        }

        /// <summary>
        /// Declared with new, so code that subscribes through a ComboBoxTree reference attaches to
        /// the base event, not to this one.
        /// </summary>
        public new event EventHandler ValueChanged
        {
            add { _onValueChanged += value; }
            remove { _onValueChanged -= value; }
        }
    }
}
