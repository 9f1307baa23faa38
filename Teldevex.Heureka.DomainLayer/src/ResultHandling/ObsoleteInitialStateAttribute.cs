/*
 * Marks a property with a table name and a column name, both fixed at construction and exposed
 * read-only through Table and Column.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ObsoleteInitialStateAttribute : Attribute
    {
        public string Table { get; private set; }
        public string Column { get; private set; }

        public ObsoleteInitialStateAttribute(string table, string column)
        {
            Table = table;
            Column = column;
        }
    }
}
