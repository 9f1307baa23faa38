/*
 * The program's result grid. Column widths can be stored before the grid is bound again and
 * recalled after, by column name; CopyAll puts every cell, with the headers, on the clipboard; and
 * the filters a viewer applies to the grid's data can be marked on the columns they filter, whose
 * headers then show in bold.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class HeurekaDataGridView : DataGridView
    {
        private readonly Dictionary<string, int> _columnWidths = new Dictionary<string, int>();
        private readonly Dictionary<int, string> _filters = new Dictionary<int, string>();

        /// <summary>
        /// The grid has its own context menu, to which its users add their items.
        /// </summary>
        public HeurekaDataGridView()
        {
            ContextMenuStrip = new ContextMenuStrip();
        }

        /// <summary>
        /// Remembers the width of each column by name, replacing what was stored before.
        /// </summary>
        public void StoreColumnWidths()
        {
            _columnWidths.Clear();
            foreach (DataGridViewColumn column in Columns)
                _columnWidths[column.Name] = column.Width;
        }

        /// <summary>
        /// Gives each column of a stored name its stored width; new columns keep theirs.
        /// </summary>
        public void RecallColumnWidths()
        {
            foreach (DataGridViewColumn column in Columns)
            {
                int width;
                if (_columnWidths.TryGetValue(column.Name, out width))
                    column.Width = width;
            }
        }

        /// <summary>
        /// Copies all cells and the column headers as tab-separated text; the selection is kept.
        /// </summary>
        public void CopyAll()
        {
            var selectedCells = new List<DataGridViewCell>();
            foreach (DataGridViewCell cell in SelectedCells)
                selectedCells.Add(cell);
            DataGridViewClipboardCopyMode copyMode = ClipboardCopyMode;

            ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            SelectAll();
            DataObject content = GetClipboardContent();
            if (content != null)
                Clipboard.SetDataObject(content, true);

            ClearSelection();
            foreach (DataGridViewCell cell in selectedCells)
                cell.Selected = true;
            ClipboardCopyMode = copyMode;
        }

        /// <summary>
        /// Marks column columnIndex as filtered on filter; a null or empty filter unmarks it.
        /// </summary>
        public void SetFilter(int columnIndex, string filter)
        {
            if (columnIndex < 0 || columnIndex >= ColumnCount)
                return;
            if (string.IsNullOrEmpty(filter))
                _filters.Remove(columnIndex);
            else
                _filters[columnIndex] = filter;
            markFilter(Columns[columnIndex]);
        }

        public void ClearFilters()
        {
            var filtered = new List<int>(_filters.Keys);
            _filters.Clear();
            foreach (int columnIndex in filtered)
            {
                if (columnIndex < ColumnCount)
                    markFilter(Columns[columnIndex]);
            }
        }

        private void markFilter(DataGridViewColumn column)
        {
            column.HeaderCell.Style.Font = _filters.ContainsKey(column.Index)
                ? new Font(ColumnHeadersDefaultCellStyle.Font ?? Font, FontStyle.Bold)
                : null;
        }
    }
}
