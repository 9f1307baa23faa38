/*
 * A grid of settings per value of an enum (species, species groups...) with add, remove, move up
 * and move down buttons beside it. The buttons call the functions the owner sets (an unset one
 * hides its button; rows come only through them); the owner keeps the rows' data. With createEnumColumns, the grid starts with
 * one check box column per value of T.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.UI
{
    using System;
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.ComponentModel;

    public class EnumSettingsGrid<T> : UserControl where T : struct, IConvertible
    {
        private readonly Button _addButton = new Button { Text = "Add", Dock = DockStyle.Top };
        private readonly Button _removeButton = new Button { Text = "Remove", Dock = DockStyle.Top };
        private readonly Button _moveUpButton = new Button { Text = "Up", Dock = DockStyle.Top };
        private readonly Button _moveDownButton = new Button { Text = "Down", Dock = DockStyle.Top };
        private Action _addRowFunction;
        private Action _removeRowFunction;
        private Action _moveUpFunction;
        private Action _moveDownFunction;

        public EnumSettingsGrid(bool createEnumColumns)
        {
            DataGrid = new DataGridView { Dock = DockStyle.Fill, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, AllowUserToAddRows = false };
            if (createEnumColumns)
            {
                foreach (T value in Enum.GetValues(typeof(T)))
                {
                    DataGrid.Columns.Add(new DataGridViewCheckBoxColumn
                    {
                        Name = value.ToString(),
                        HeaderText = ResourceEnumConverter.ConvertToString((Enum)(object)value)
                    });
                }
            }

            Panel buttonPanel = new Panel { Dock = DockStyle.Right, Width = 80 };
            buttonPanel.Controls.AddRange(new Control[] { _moveDownButton, _moveUpButton, _removeButton, _addButton });
            _addButton.Click += (s, e) => _addRowFunction?.Invoke();
            _removeButton.Click += (s, e) => { if (DataGrid.SelectedRows.Count > 0) _removeRowFunction?.Invoke(); };
            _moveUpButton.Click += (s, e) =>
            {
                if (DataGrid.SelectedRows.Count == 1 && DataGrid.SelectedRows[0].Index > 0) _moveUpFunction?.Invoke();
            };
            _moveDownButton.Click += (s, e) =>
            {
                if (DataGrid.SelectedRows.Count == 1 && DataGrid.SelectedRows[0].Index < DataGrid.Rows.Count - 1) _moveDownFunction?.Invoke();
            };
            Controls.Add(DataGrid);
            Controls.Add(buttonPanel);
            updateButtons();
        }

        public DataGridView DataGrid { get; private set; }

        public Action AddRowFunction
        {
            get { return _addRowFunction; }
            set { _addRowFunction = value; updateButtons(); }
        }

        public Action RemoveRowFunction
        {
            get { return _removeRowFunction; }
            set { _removeRowFunction = value; updateButtons(); }
        }

        public Action MoveUpFunction
        {
            get { return _moveUpFunction; }
            set { _moveUpFunction = value; updateButtons(); }
        }

        public Action MoveDownFunction
        {
            get { return _moveDownFunction; }
            set { _moveDownFunction = value; updateButtons(); }
        }

        /// <summary>
        /// Adds a row of cell values to an unbound grid.
        /// </summary>
        public int AddRow(object[] values)
        {
            return DataGrid.Rows.Add(values);
        }

        private void updateButtons()
        {
            _addButton.Visible = _addRowFunction != null;
            _removeButton.Visible = _removeRowFunction != null;
            _moveUpButton.Visible = _moveUpFunction != null;
            _moveDownButton.Visible = _moveDownFunction != null;
        }
    }
}
