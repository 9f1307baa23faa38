/*
 * Declares a named control category that holds control tables looked up by type. Alongside it are
 * an enum telling which kind of category it is and a pairing of one first-generation category with
 * several second-generation ones.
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




    public interface IControlCategoryPerGeneration
    {
        IControlCategory Generation1Category { get; }
        ICollection<IControlCategory> Generation2Categories { get; }
    }

    // This can be an IProjectItem as well
    public interface IControlCategory
    {
        /// <summary>
        /// When the caller omits the flag, it defaults to true.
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
