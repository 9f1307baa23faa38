using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    /// <summary>
    /// Holds the list of columns the user has chosen. The setter replaces the list instead of
    /// copying it.
    /// </summary>
    public class ColumnMgr
    {
        /// <summary>
        /// Constructs a object for column managment
        /// </summary>
        public ColumnMgr()
        {
        }

        private List<Column> _selectedColumns = new List<Column>();
        /// <summary>
        /// Gets or sets selected columns
        /// </summary>
        public List<Column> SelectedColumns
        {
            get { return this._selectedColumns; }
            set { this._selectedColumns = value; }
        }
    }
}
