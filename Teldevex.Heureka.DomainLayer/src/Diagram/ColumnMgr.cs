/*
 * Holds the list of currently selected columns, which starts empty and can be replaced as a whole
 * through the setter.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;


namespace Teldevex.Heureka.DomainLayer.Diagram
{
    public class ColumnMgr
    {
        private List<Column> _selectedColumns = new List<Column>();

        public ColumnMgr()
        {
        }

        public List<Column> SelectedColumns
        {
            set { this._selectedColumns = value; }
            get { return this._selectedColumns; }
        }
    }
}
