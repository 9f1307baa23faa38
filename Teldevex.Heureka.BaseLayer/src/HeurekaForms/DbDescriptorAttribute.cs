/*
 * Marks a type with whether its database must already exist and which tables it needs.
 * DBInfoEditor reads MustExist to set the database picker's Write flag.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DbDescriptorAttribute : Attribute
    {
        private Boolean _mustExist;
        private String[] _requiredTables;

        public Boolean MustExist
        {
            get { return _mustExist; }
            set { _mustExist = value; }
        }

        public String[] RequiredTables
        {
            get { return _requiredTables; }
            set { _requiredTables = value; }
        }

        public DbDescriptorAttribute(Boolean mustExist)
        {
            _mustExist = mustExist;
            // Keeps RequiredTables non-null when no tables are given; the other constructor stores
            // whatever array it receives, null included.
            _requiredTables = new String[0];
        }

        public DbDescriptorAttribute(Boolean mustExist, String[] requiredTables)
        {
            this._mustExist = mustExist;
            this._requiredTables = requiredTables;
        }
    }
}
