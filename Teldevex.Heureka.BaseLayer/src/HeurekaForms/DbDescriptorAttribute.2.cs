/*
 * Marks a class with database requirements: whether the database must already exist, which
 * DBInfoEditor uses to set the dialog's write mode, and a list of table names.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DbDescriptorAttribute : System.Attribute
    {
        bool _mustExist;
        public bool MustExist
        {
            get { return _mustExist; }
            set { _mustExist = value; }
        }

        string[] _requiredTables;
        public string[] RequiredTables
        {
            get { return _requiredTables; }
            set { _requiredTables = value; }
        }

        public DbDescriptorAttribute(bool mustExist)
        {
            _mustExist = mustExist;
            // This constructor sets an empty array, so RequiredTables is not null afterwards.
            _requiredTables = new string[0];
        }

        public DbDescriptorAttribute(bool mustExist, string[] requiredTables)
        {
            _mustExist = mustExist;
            // The array is stored exactly as given, and it may be null.
            _requiredTables = requiredTables;
        }
    }
}
