/*
 * Shows and edits a blue-class buffer layer's settings in a modal form. Two drop-down lists pick
 * the feature set's class column and width column, and a grid lists each target class with its
 * default width. The constructor builds the layout and fills the lists from
 * BlueClassBufferCreator.GetColNameCandidates when the item has a feature set. It then loads one
 * grid row per class definition, in list order. CellValidating holds a width cell until it parses
 * as a number of 0 or more, and only okButton_Click writes back to the item, so Cancel leaves it
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.Geoprocessing.BufferZones;

namespace Teldevex.Heureka.Geoprocessing.UI.BufferZones
{
    /// <summary>
    /// Edits a blue-class layer's settings: the column that holds each water feature's class, the
    /// column that holds its own buffer width, and the default width of each class. Changes go to
    /// the item only on OK.
    /// </summary>
    public class BlueTargetClassDialog : Form
    {
        private readonly BlueClassBufferFileItem _item;
        private readonly ComboBox _blueClassColumnComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly ComboBox _bufferWidthColumnComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly DataGridView _classGrid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };

        public BlueTargetClassDialog(BlueClassBufferFileItem item)
        {
            _item = item;
            Text = "Blue target classes";
            StartPosition = FormStartPosition.CenterParent;
            Width = 400;
            Height = 320;

            // Four rows: the two column pickers at their own heights, the grid taking all the
            // height left, and the buttons.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 4 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.Controls.Add(new Label { Text = "Blue class column", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            layout.Controls.Add(_blueClassColumnComboBox, 1, 0);
            layout.Controls.Add(new Label { Text = "Buffer width column", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            layout.Controls.Add(_bufferWidthColumnComboBox, 1, 1);
            layout.Controls.Add(_classGrid, 0, 2);
            layout.SetColumnSpan(_classGrid, 2);
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // With right-to-left flow, adding Cancel first puts it at the far right, with OK to
            // its left.
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            layout.Controls.Add(buttons, 0, 3);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            // Enter clicks OK and Esc clicks Cancel; each button's DialogResult closes the dialog
            // with that result.
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // The width candidates start with "None": every feature then takes its class's default
            // width.
            if (_item.FeatureSet != null)
            {
                // Index 0 holds the width column candidates and index 1 the class column
                // candidates.
                IList<string>[] candidates = BlueClassBufferCreator.GetColNameCandidates(_item.FeatureSet);
                _bufferWidthColumnComboBox.Items.AddRange(candidates[0].ToArray<object>());
                _blueClassColumnComboBox.Items.AddRange(candidates[1].ToArray<object>());
            }
            // With no class column stored, the creator's standard column name is the one tried.
            _blueClassColumnComboBox.SelectedItem = _item.BlueClassColname ?? BlueClassBufferCreator.COLNAME_BLUETARGET;
            _bufferWidthColumnComboBox.SelectedItem = _item.BufferWidthsColumnName ?? "None";

            _classGrid.Columns.Add("Class", "Class");
            _classGrid.Columns.Add("DefaultWidth", "Default width (m)");
            // Only the width column is editable; the class name is for display.
            _classGrid.Columns[0].ReadOnly = true;
            // Rows follow BlueTargetClassDefs' order and the grid lets no rows be added or
            // deleted, so row i stays class i for okButton_Click.
            foreach (BlueTargetClass targetClass in _item.BlueTargetClassDefs)
            {
                _classGrid.Rows.Add(targetClass.BlueTargetClassType.ToString(), targetClass.DefaultWidth);
            }
            _classGrid.CellValidating += classGrid_CellValidating;
            okButton.Click += okButton_Click;
        }

        private void classGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only the width column is checked: for example "-2" or "abc" is refused and keeps the
            // user in the cell, while "15" clears the row's error mark.
            if (e.ColumnIndex == 1 && (!double.TryParse(e.FormattedValue?.ToString(), out double width) || width < 0))
            {
                _classGrid.Rows[e.RowIndex].ErrorText = "The width must be a number of metres, 0 or more";
                e.Cancel = true;
            }
            else
            {
                _classGrid.Rows[e.RowIndex].ErrorText = string.Empty;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // A list with no selection gives null here.
            _item.BlueClassColname = _blueClassColumnComboBox.SelectedItem as string;
            _item.BufferWidthsColumnName = _bufferWidthColumnComboBox.SelectedItem as string;
            for (int i = 0; i < _item.BlueTargetClassDefs.Count; i++)
            {
                // A cell holds the double it was loaded with, or the text the user typed, which
                // CellValidating has already accepted as a number.
                _item.BlueTargetClassDefs[i].DefaultWidth = Convert.ToDouble(_classGrid.Rows[i].Cells[1].Value);
            }
        }
    }
}
