/*
 * Adds an extension that renames DataTable columns in place.
 */
using System.Data;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public static class DataTableExtension
    {
        // Removes "," decimal separator from column names, which were needed to fool DotSpatial to import dbf files.
        public static void FixColumnNames(this DataTable table)
        {
            // Every comma becomes a dot, so "AREA,HA" turns into "AREA.HA". A new name that
            // matches another column's name makes DataColumn throw DuplicateNameException.
            foreach (DataColumn column in table.Columns)
                column.ColumnName = column.ColumnName.Replace(",", ".");
        }
    }
}
