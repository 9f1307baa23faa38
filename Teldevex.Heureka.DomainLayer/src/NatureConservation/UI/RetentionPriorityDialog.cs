/*
 * Edits a tree retention (or high stump) priority list, as the two property grid editors open it:
 * one row per restriction (species and smallest diameter), the row order being the priority. The
 * dialog works on the list it is given; the editors hand it a clone and keep it only on OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.NatureConservation.UI
{
    /// <summary>
    /// The grid fills the form and the buttons sit in a strip along the bottom.
    /// </summary>
    public class RetentionPriorityDialog : Form
    {
        /// <summary>
        /// The list given by the caller, which save changes in place.
        /// </summary>
        private readonly TreeRetentionPriority _priority;
        /// <summary>
        /// Adding, removing and reordering act only on this list, and reach _priority only through
        /// save.
        /// </summary>
        private readonly BindingList<TreeRetentionPriorityRestriction> _rows;
        private readonly DataGridView _grid = new DataGridView();

        public RetentionPriorityDialog(TreeRetentionPriority priority)
        {
            _priority = priority;
            // ToList takes a separate list of the same restriction objects, so row moves do not
            // touch priority.Restrictions before OK.
            _rows = new BindingList<TreeRetentionPriorityRestriction>(priority.Restrictions.ToList());

            Text = "Tree Retention Priority";
            Size = new Size(460, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            _grid.Dock = DockStyle.Fill;
            // Only the two columns below are shown; automatic columns would also add the read-only
            // SpeciesGroup.
            _grid.AutoGenerateColumns = false;
            // Rows can be added and removed only through the Add and Remove buttons.
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _grid.MultiSelect = false;
            // The combo box offers every SpeciesCode value, and ValueType makes the chosen value
            // bind back to Species as a SpeciesCode.
            _grid.Columns.Add(new DataGridViewComboBoxColumn
            {
                HeaderText = "Species", DataPropertyName = "Species", ValueType = typeof(SpeciesCode),
                DataSource = Enum.GetValues(typeof(SpeciesCode)), Width = 200
            });
            _grid.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Min. diameter (cm)", DataPropertyName = "MinDiameter", ValueType = typeof(double), Width = 150
            });
            _grid.DataSource = _rows;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // save runs in the click handler, before ShowDialog returns OK to the editor.
            ok.Click += (s, e) => save();
            // With right-to-left flow, the first control is placed rightmost: Cancel, OK, Down,
            // Up, Remove, Add, from right to left.
            buttons.Controls.AddRange(new Control[]
            {
                cancel, ok,
                button("Down", () => move(1)), button("Up", () => move(-1)),
                button("Remove", remove), button("Add", add)
            });
            // Enter acts as OK and saves; Escape acts as Cancel and skips save.
            AcceptButton = ok;
            CancelButton = cancel;

            // Docking is laid out from the last-added control backwards, so the button strip takes
            // the bottom first and the grid fills what is left.
            Controls.Add(_grid);
            Controls.Add(buttons);
        }

        private static Button button(string text, Action action)
        {
            var b = new Button { Text = text };
            b.Click += (s, e) => action();
            return b;
        }

        /// <summary>
        /// -1 when the grid has no current row, for example when the list is empty.
        /// </summary>
        private int currentRow => _grid.CurrentRow?.Index ?? -1;

        private void add()
        {
            // The new row goes to the end, which is the lowest priority, with Querqus and a
            // diameter of 0 until it is edited.
            _rows.Add(new TreeRetentionPriorityRestriction(SpeciesCode.Querqus, 0));
        }

        private void remove()
        {
            // Does nothing when no row is current.
            if (currentRow >= 0)
                _rows.RemoveAt(currentRow);
        }

        /// <summary>
        /// Moves the current row one step up (-1) or down (1) in priority.
        /// </summary>
        private void move(int step)
        {
            // With 3 rows, row 0 and step -1 give to = -1, and row 2 and step 1 give to = 3, so
            // both return early; row 1 with step -1 moves to position 0.
            int from = currentRow, to = currentRow + step;
            if (from < 0 || to < 0 || to >= _rows.Count)
                return;
            var row = _rows[from];
            _rows.RemoveAt(from);
            _rows.Insert(to, row);
            // Moves the current cell along with the row, so pressing the button again keeps moving
            // the same row.
            _grid.CurrentCell = _grid.Rows[to].Cells[0];
        }

        private void save()
        {
            // Commits a cell that is still being edited; otherwise the last typed value would not
            // be in _rows.
            _grid.EndEdit();
            // Replaces the whole list in grid order, since the row order is the priority.
            _priority.Restrictions.Clear();
            _priority.Restrictions.AddRange(_rows);
        }
    }
}
