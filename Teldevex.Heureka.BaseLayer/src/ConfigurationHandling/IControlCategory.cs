/*
 * Defines a named category of control tables, identified by a Guid, that is either a control
 * category or a domain settings category. Tables can be fetched by runtime type or generic type,
 * listed, or the whole category cloned.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public enum ControlCategoryType
    {
        ControlCategory,
        DomainSettingsCategory
    }

    public interface IControlCategory
    {
        /// <summary>
        /// getFromDefaultControlCategoryIfMissing is true when the caller omits it, so the plain
        /// call by type uses that default.
        /// </summary>
        ControlTable GetControlTable(Type t, bool getFromDefaultControlCategoryIfMissing = true);

        T GetControlTable<T>() where T : ControlTable;

        IEnumerable<ControlTable> AllControlTables { get; }

        IControlCategory Clone();

        string Name { get; set; }
        Guid Guid { get; }
        ControlCategoryType CategoryType { get; }
        bool Default { get; }
        bool UseServices { get; set; }
    }
}
