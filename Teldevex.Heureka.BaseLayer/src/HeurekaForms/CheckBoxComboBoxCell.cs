/*
 * A DataGridView combo cell whose value is a KeySet<T> of ticked items, shown as text and edited
 * through a nested control that lists the column's items as tick boxes. When editing starts,
 * InitializeEditingControl copies the column's items and display and value members into that
 * control, then ticks each item found in the cell's current set. While editing, every tick change
 * passes through checkBoxChanged, which applies the column's one-of-a-group rule for
 * RadioCheckboxes and marks the cell dirty. On commit the grid reads the ticked set from
 * EditingControlFormattedValue, and ParseFormattedValue copies it into a new KeySet<T> for the
 * cell.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.HeurekaForms.CheckBoxComboBoxNamespace;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class CheckBoxComboBoxCell<T> : DataGridViewComboBoxCell
    {
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            // Receives the set built by EditingControlFormattedValue and copies it into a new
            // KeySet<T>; an element that is not a T makes Cast throw once the sequence is
            // enumerated.
            return new KeySet<T>(((IEnumerable)formattedValue).Cast<T>());
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // An unset cell displays as empty text; any other value displays as its ToString
            // result.
            if (value == null)
                return string.Empty;

            return value.ToString();
        }

        public override Type EditType
        {
            get
            {
                // The grid creates or reuses a control of this type each time a cell of this kind
                // enters edit mode.
                return typeof(CheckBoxComboBoxEditingControl<T>);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(KeySet<T>);
            }
        }

        public override Type FormattedValueType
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
                // A new empty set is built on every read, so new rows never share one set
                // instance.
                return new KeySet<T>();
            }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var editControl = DataGridView.EditingControl as CheckBoxComboBoxEditingControl<T>;
            if (editControl != null)
            {
                // If the cell sits in some other kind of column, this block is skipped and the
                // control keeps the items it already holds.
                var col = DataGridView.Columns[ColumnIndex] as CheckBoxComboBoxColumn<T>;
                if (col != null)
                {
                    // Clearing first stops items from an earlier edit piling up, because the grid
                    // can reuse one editing control for many cells.
                    editControl.Items.Clear();
                    editControl.Items.AddRange(col.Items.Cast<object>().ToArray());
                    editControl.DisplayMember = col.DisplayMember;
                    editControl.ValueMember = col.ValueMember;
                }

                // The cases are tried in order: null becomes an empty set, an enumerable is
                // copied, a lone T becomes a one-item set, and any other value leaves values null
                // so no tick is touched.
                KeySet<T> values = null;
                if (Value == null)
                    values = (KeySet<T>)DefaultNewRowValue;
                else if (Value is IEnumerable enumeration)
                    values = new KeySet<T>(enumeration.Cast<T>());
                else if (Value is T singleValue)
                    values = new KeySet<T>(singleValue);

                if (values != null)
                {
                    // Items whose ComboBoxItem is not a T keep their present tick state.
                    foreach (CheckBoxComboBoxItem item in editControl.CheckBoxItems)
                        if (item.ComboBoxItem is T)
                            item.Checked = values.Contains((T)item.ComboBoxItem);
                }
            }
        }

        /// <summary>
        /// T1 is a separate type parameter from the outer T; the cell casts the editing control to
        /// the T version, so the two match only when the cell creates it.
        /// </summary>
        public class CheckBoxComboBoxEditingControl<T1> : CheckBoxComboBox, IDataGridViewEditingControl
        {
            private bool _valueChanged;
            private event EventHandler _onValueChanged;

            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
            {
                Font = dataGridViewCellStyle.Font;
                ForeColor = dataGridViewCellStyle.ForeColor;
                BackColor = dataGridViewCellStyle.BackColor;
                // Tick changes are routed to checkBoxChanged from here, when the grid applies the
                // cell style during edit setup, rather than in a constructor.
                CheckBoxCheckedChanged -= checkBoxChanged;
                CheckBoxCheckedChanged += checkBoxChanged;
            }

            private void checkBoxChanged(object sender, EventArgs eventArgs)
            {
                // The column is taken from the grid's current cell; when it is not a
                // CheckBoxComboBoxColumn<T1>, the radio rule is skipped but the change is still
                // reported.
                var col = EditingControlDataGridView.Columns[EditingControlDataGridView.CurrentCell.ColumnIndex] as CheckBoxComboBoxColumn<T1>;
                if (col != null)
                {
                    CheckBoxComboBoxItem item = (CheckBoxComboBoxItem)sender;
                    T1 ti = (T1)item.ComboBoxItem;

                    // Example: RadioCheckboxes holds A and B, A is ticked and the user ticks B, so
                    // A is unticked while C, outside the group, stays as it was. Unticking an item
                    // never clears others.
                    if (item.Checked && col.RadioCheckboxes.Contains(ti))
                    {
                        foreach (CheckBoxComboBoxItem citem in CheckBoxItems)
                            if (citem.ComboBoxItem is T1)
                                if (col.RadioCheckboxes.Contains((T1)citem.ComboBoxItem))
                                    if (!citem.ComboBoxItem.Equals(ti))
                                        citem.Checked = false;
                    }
                }

                // Every tick change, whether or not the radio rule applied, reaches this point and
                // flags the cell as changed.
                OnValueChanged(EventArgs.Empty);
            }

            public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
            {
                // The control takes a key only when the grid does not want it.
                return !dataGridViewWantsInputKey;
            }

            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
            {
                return EditingControlFormattedValue;
            }

            public void PrepareEditingControlForEdit(bool selectAll)
            {
            }

            public object EditingControlFormattedValue
            {
                get
                {
                    // The set is rebuilt from the ticked items on every read, so it is empty when
                    // nothing is ticked.
                    return new KeySet<T1>(CheckBoxItems.Where(c => c.Checked).Select(c => c.ComboBoxItem).Cast<T1>());
                }
                set
                {
                    // Values that are not a KeySet<T1>, null included, are ignored and the ticks
                    // stay unchanged.
                    if (value is KeySet<T1> set)
                        foreach (CheckBoxComboBoxItem item in CheckBoxItems)
                            if (item.ComboBoxItem is T1)
                                item.Checked = set.Contains((T1)item.ComboBoxItem);
                }
            }

            protected void OnValueChanged(EventArgs eventargs)
            {
                _valueChanged = true;
                // Telling the grid the current cell is dirty makes it read and commit the new set;
                // this needs EditingControlDataGridView to be set already.
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
                _onValueChanged?.Invoke(this, eventargs);
            }

            public event EventHandler ValueChanged
            {
                add { _onValueChanged += value; }
                remove { _onValueChanged -= value; }
            }

            public virtual DataGridView EditingControlDataGridView { get; set; }

            public int EditingControlRowIndex { get; set; }

            public bool EditingControlValueChanged
            {
                get
                {
                    return _valueChanged;
                }
                set
                {
                    _valueChanged = value;
                }
            }

            public Cursor EditingPanelCursor
            {
                get { return Cursor; }
            }

            public bool RepositionEditingControlOnValueChange
            {
                // The grid keeps the control where it is when the value changes.
                get { return false; }
            }

        }
    }
}
