/*
 * Hosts a ComboBoxTree inside a DataGridView cell by implementing IDataGridViewEditingControl. The
 * grid sets the row index and the owning grid, and applies the cell style's font. Values pass
 * through the formatted-value members as a TreeView reference rather than as text. OnValueChanged
 * marks the control dirty, tells the grid, and then raises this class's own ValueChanged event,
 * which hides the inherited one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ComboTreeEditingControl : ComboBoxTree, IDataGridViewEditingControl
    {
        DataGridView dataGridView;
        private bool valueChanged = false;
        int rowIndex;
        private TreeView _value;
        private event EventHandler _onValueChanged;

        public ComboTreeEditingControl()
            : base()
        {
            // Starts with the tree inherited from ComboBoxTree, so the edited value and that tree
            // are the same object until the setter replaces it.
            this._value = TreeView;
        }

        public TreeView Value
        {
            get { return _value; }
            set { _value = value; }
        }

        #region IDataGridViewEditingControl Members

        public object EditingControlFormattedValue
        {
            get
            {
                return Value;
            }
            // Values that are not a TreeView, including null, are ignored, so the previous tree
            // stays in place.
            set
            {
                TreeView o = value as TreeView;
                if (o != null)
                {
                    Value = o;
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
        /// Arrow, Home, End and paging keys return true, so the control keeps them for moving
        /// within the tree. All other keys return false and are left to the grid.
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
