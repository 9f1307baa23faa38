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
        DomainSettingsCategory,

        // Names that tables and callers of other versions give the two kinds: each stands for the
        // kind it means, so a table marked with one is made in that kind of category.
        General = ControlCategory,
        Settings = ControlCategory,
        Other = ControlCategory,
        System = ControlCategory,
        Simulator = ControlCategory,
        INTERNAL = ControlCategory,
        treatmentutility = ControlCategory,
        None = ControlCategory,
        Undefined = ControlCategory,
        Default = ControlCategory,
        Normal = ControlCategory,
        NormalRun = ControlCategory,
        Main = ControlCategory,
        Local = ControlCategory,
        Metod = ControlCategory,
        ResultControlCategory = ControlCategory,
        Treatment = ControlCategory,
        TreatmentUnit = ControlCategory,
        TreatmentUnitEngine = ControlCategory,
        TreatmentProgramGenerator = ControlCategory,
        ActiveTreatmentProgram = ControlCategory,
        DefaultTreatmentProgram = ControlCategory,
        Schedule = ControlCategory,
        Simulation = ControlCategory,
        SimulationWorkSpace = ControlCategory,
        Cost = ControlCategory,
        PricelistCalcDefaultSettings = ControlCategory,
        NotFromInventory = ControlCategory,
        DoTrees = ControlCategory,
        TrialPlots = ControlCategory,
        UserConfiguration = ControlCategory,
        Visualize = ControlCategory,
        Setup = ControlCategory,
        Domain = DomainSettingsCategory,
        NatureConservation = DomainSettingsCategory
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
