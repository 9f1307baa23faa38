/*
 * Holds one start-year simulation (its identity, years, treatment units and control categories),
 * either created fresh or loaded from a StartYearDataSet row. Loading copies the scalar columns,
 * turning a null description or creator into an empty string, and builds one
 * StartYearTreatmentUnit per child row. Each control category is rebuilt by binary-deserializing
 * its stored bytes through AllowedTypesBinder. Each loaded category is then completed from the
 * default category of its type and bound to the active project, so loading needs a project service
 * with an active project. Lookup helpers search the in-memory lists by Guid or by default flags.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement.DB;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement {
    public class StartYearSimulation : IStartYearSimulation {
        public Guid SimulationGuid {
            get;
            private set;
        }
        public string Name {
            get;
            set;
        }
        public string Description {
            get;
            set;
        }
        public int StartYear {
            get;
            set;
        }
        public int ReferenceYear {
            get;
            set;
        }
        public DateTime? CreatedDate {
            get;
            private set;
        }
        public string CreatedBy {
            get;
            private set;
        }
        public List<StartYearTreatmentUnit> TreatmentUnits {
            get;
            private set;
        }
        public List<IControlCategory> ControlCategories {
            get;
            private set;
        }
        /// <summary>
        /// Creates a new simulation with a fresh Guid and empty lists; CreatedDate and CreatedBy
        /// stay unset.
        /// </summary>
        public StartYearSimulation(string name, string description, int startYear, int referenceYear) {
            this.SimulationGuid = Guid.NewGuid();
            Name = name;
            Description = description;
            StartYear = startYear;
            ReferenceYear = referenceYear;
            TreatmentUnits = new List<StartYearTreatmentUnit>();
            ControlCategories = new List<IControlCategory>();
        }
        /// <summary>
        /// Order matters here: every control category must be deserialized before
        /// addControlTablesToControlCategories runs, because that method looks up the default
        /// categories among them.
        /// </summary>
        public StartYearSimulation(StartYearDataSet.StartYearSimulationRow datarow) {
            SimulationGuid = datarow.SimulationGuid;
            Name = datarow.SimulationName;
            Description = (datarow.IsSimulationDescriptionNull()) ? string.Empty : datarow.SimulationDescription;
            // A null column becomes a null DateTime? rather than a placeholder date.
            CreatedDate = (datarow.IsCreatedDateNull()) ? new DateTime?() : datarow.CreatedDate;
            CreatedBy = (datarow.IsCreatedByNull()) ? string.Empty : datarow.CreatedBy;
            StartYear = datarow.StartYear;
            ReferenceYear = datarow.ReferenceYear;
            TreatmentUnits = new List<StartYearTreatmentUnit>();
            foreach (StartYearDataSet.StartYearTreatmentUnitRow tu in datarow.GetStartYearTreatmentUnitRows())
                TreatmentUnits.Add(new StartYearTreatmentUnit(tu));
            ControlCategories = new List<IControlCategory>();
            foreach (StartYearDataSet.StartYearControlCategoryRow cc in datarow.GetStartYearControlCategoryRows()) {
                // A new formatter is made for each row, with the binder limiting which types
                // deserialization may create; the as cast adds null for an object that is not an
                // IControlCategory.
                BinaryFormatter bf = new BinaryFormatter { Binder = new AllowedTypesBinder() };
                MemoryStream ms = new MemoryStream(cc.ControlCategoryData);
                ControlCategories.Add(bf.Deserialize(ms) as IControlCategory);
            }
            addControlTablesToControlCategories();
        }

        internal static StartYearSimulation CreateEmpty() {
            // A Guid.Empty identity marks the sentinel that IsEmptySimulation tests, and
            // int.MinValue fills both years since it has none.
            return new StartYearSimulation("[None]", "", int.MinValue, int.MinValue) { SimulationGuid = Guid.Empty };
        }

        public bool IsEmptySimulation { get { return SimulationGuid.Equals(Guid.Empty); } }

        public override string ToString() {
            return Name;
        }

        internal bool ContainsTreatmentUnit(Guid guid) {
            return TreatmentUnits.Any(x => x.TreatmentUnitGuid == guid);
        }

        internal StartYearTreatmentUnit GetTreatmentUnit(Guid guid) {
            // Returns the first match, or null when no unit has this Guid.
            return TreatmentUnits.Where(x => x.TreatmentUnitGuid == guid).FirstOrDefault();
        }

        internal IControlCategory GetControlCategory(Guid guid) {
            // Each element is cast to ControlCategory, so the list is expected to hold only that
            // concrete type; returns the first match or null.
            return ControlCategories.Where(x => ((ControlCategory)x).Guid == guid).FirstOrDefault();
        }

        internal IControlCategory GetDefaultTreatmentControlCategory() {
            return ControlCategories.Where(x => ((ControlCategory)x).TreatmentDefault).FirstOrDefault();
        }

        internal IControlCategory GetDefaultDomainControlCategory() {
            return ControlCategories.Where(x => ((ControlCategory)x).DomainSettingsDefault).FirstOrDefault();
        }

        /// <summary>
        /// Returns an empty list, not null, when no unit references this category.
        /// </summary>
        internal List<StartYearTreatmentUnit> GetTreatmentUnitsForControlCategory(Guid guid) {
            return TreatmentUnits.Where(x => x.ControlCategoryId == guid).ToList();
        }

        /// <summary>
        /// Runs once per ControlCategoryType value, completing every category of that type from
        /// that type's default and binding it to the active project.
        /// </summary>
        private void addControlTablesToControlCategories() {
            foreach (ControlCategoryType ccType in Enum.GetValues(typeof(ControlCategoryType))) {
                // The ControlCategory type uses the treatment default; every other type uses the
                // domain-settings default, and either may be null.
                IControlCategory defaultCategory = ccType == ControlCategoryType.ControlCategory ? GetDefaultTreatmentControlCategory() : GetDefaultDomainControlCategory();
                // ToList takes a snapshot, so adding tables to a category does not disturb this
                // enumeration.
                foreach (ControlCategory cc in ControlCategories.Where(x => ((ControlCategory)x).CategoryType == ccType).ToList()) {
                    if (defaultCategory != null) {
                        // Copies only the table types this category lacks; for example, if the
                        // default has cost, climate and a third type and the category has only
                        // cost, the climate and third tables are added, while the default category
                        // itself gains nothing.
                        foreach (var ct in ((ControlCategory)defaultCategory).ControlTableTypes.Where(x => !cc.ControlTableTypes.Contains(x)).ToList())
                            cc.AddControlTable(defaultCategory.GetControlTable(ct, true));
                    }
                    // The active project is read for each category and cast to Project, so a
                    // project must be open when a simulation is loaded.
                    var activeProject = (Project)Service<IProjectService>.Get().ActiveProject;
                    cc.SetProject(activeProject);
                    var costTable = cc.GetControlTable<CostControlTable>();
                    if (costTable != null) {
                        // Pricelist references in the cost settings are resolved against all
                        // pricelists in the active project.
                        var allPricelists = activeProject.GetItems(typeof(Pricelist)).Cast<Pricelist>().ToList();
                        costTable.PricelistSettings.ResolvePricelistReferences(allPricelists);
                    }
                    var climateTable = cc.GetControlTable<ClimateModelControlTable>();
                    if (climateTable != null) {
                        // Runs after SetProject, so any pending scenario is resolved with the
                        // project already attached.
                        climateTable.ResolvePendingScenario();
                    }
                }
            }
        }
    }
}
