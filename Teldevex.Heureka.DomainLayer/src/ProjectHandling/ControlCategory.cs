/*
 * A control category: a named set of control tables (one per loaded control-table type of its
 * category type), kept as a project item. Each project has one default category per type; other
 * categories hold only the tables that are not limited to the default category and take the rest
 * from the default. The tables are saved property by property, so a table type that gains or loses
 * properties still loads, with defaults for what the file lacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    [Serializable]
    public class ControlCategory : UndoablePropertyChangedBase, IControlCategory, IProjectItem, ISerializable
    {
        private const int Version = 1;
        private Dictionary<Type, ControlTable> _controlTables = new Dictionary<Type, ControlTable>();
        private string _name;
        private Guid _guid;
        private bool _default;
        private ControlCategoryType _categoryType;
        private bool _changed = true;

        public ControlCategory(string name, ControlCategoryType categoryType, bool isDefault)
        {
            _name = name;
            _guid = Guid.NewGuid();
            _categoryType = categoryType;
            _default = isDefault;
            createMissingTables();
        }

        /// <summary>
        /// Adds a table with its defaults for each loaded type of the category type that the
        /// category lacks; a category that is not the default gets no default-only table.
        /// </summary>
        private void createMissingTables()
        {
            var existing = new HashSet<ControlTable>(_controlTables.Values);
            ControlTableManager.CreateControlTables(_controlTables, _categoryType);
            if (!_default)
            {
                foreach (var type in ControlTableManager.GetControlTables().Where(kv => kv.Value.DefaultCategoryOnly).Select(kv => kv.Key))
                    _controlTables.Remove(type);
            }
            foreach (var table in _controlTables.Values.Where(t => !existing.Contains(t)))
                table.PropertyChanged += table_PropertyChanged;
        }

        /// <summary>
        /// Reads in the order GetObjectData writes. A table type no longer loaded is skipped, and a
        /// property the type no longer has is ignored.
        /// </summary>
        protected ControlCategory(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                reader.ReadInt32();
                _name = reader.ReadString();
                _guid = reader.ReadGuid();
                _default = reader.ReadBoolean();
                _categoryType = (ControlCategoryType)reader.ReadInt32();
                ControlCategoryNo = reader.ReadInt32();
                int tables = reader.ReadInt32();
                for (int i = 0; i < tables; i++)
                {
                    Type type = Type.GetType(reader.ReadString());
                    int tableVersion = reader.ReadInt32();
                    int properties = reader.ReadInt32();
                    ControlTable table = null;
                    MethodInfo onDeserialized = null;
                    if (type != null && typeof(ControlTable).IsAssignableFrom(type))
                        table = ControlTableManager.CreateControlTable(type, out onDeserialized);
                    var writable = type == null ? new List<PropertyInfo>() : ControlTableManager.GetSerializableProperties(type, false);
                    for (int j = 0; j < properties; j++)
                    {
                        string propertyName = reader.ReadString();
                        object value = reader.ReadObject();
                        var property = writable.FirstOrDefault(p => p.Name == propertyName);
                        if (table != null && property != null && (value == null || property.PropertyType.IsInstanceOfType(value)))
                            property.SetValue(table, value, null);
                    }
                    if (table == null)
                        continue;
                    table.WasOldVersionUponDeserializaton = tableVersion < table.GetLatestVersion();
                    table.WasFutureVersionUpDeserialization = tableVersion > table.GetLatestVersion();
                    onDeserialized?.Invoke(table, new object[] { context });
                    _controlTables[type] = table;
                    table.PropertyChanged += table_PropertyChanged;
                }
            }
            // Tables of types loaded since the file was written get their defaults.
            createMissingTables();
            _changed = false;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write(Version);
                writer.Write(_name);
                writer.Write(_guid);
                writer.Write(_default);
                writer.Write((int)_categoryType);
                writer.Write(ControlCategoryNo);
                writer.Write(_controlTables.Count);
                foreach (var table in _controlTables.Values)
                {
                    writer.Write(table.GetType().AssemblyQualifiedName);
                    writer.Write(table.GetLatestVersion());
                    var properties = ControlTableManager.GetSerializableProperties(table.GetType(), true);
                    writer.Write(properties.Count);
                    foreach (var property in properties)
                    {
                        writer.Write(property.Name);
                        writer.WriteObject(property.GetValue(table, null));
                    }
                }
                writer.AddToInfo(info);
            }
        }

        #region Properties

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                onChanged("Name");
            }
        }

        public Guid Guid => _guid;

        [Browsable(false)]
        public ControlCategoryType CategoryType => _categoryType;

        [Browsable(false)]
        public bool Default => _default;

        /// <summary>
        /// The project's default category of treatments, or of domain settings.
        /// </summary>
        [Browsable(false)]
        public bool TreatmentDefault => _default && _categoryType == ControlCategoryType.ControlCategory;

        [Browsable(false)]
        public bool DomainSettingsDefault => _default && _categoryType == ControlCategoryType.DomainSettingsCategory;

        [Browsable(false)]
        public bool UseServices { get; set; } = true;

        /// <summary>
        /// The category's number in the project, written with the results of a simulation.
        /// </summary>
        [Browsable(false)]
        public int ControlCategoryNo { get; set; }

        /// <summary>
        /// The project the category belongs to.
        /// </summary>
        [Browsable(false)]
        public IProject Collection { get; private set; }

        [Browsable(false)]
        public ICollection<ControlTable> ControlTables => _controlTables.Values;

        [Browsable(false)]
        public IEnumerable<ControlTable> AllControlTables => _controlTables.Values;

        #endregion

        #region Control tables

        /// <summary>
        /// The table of type t, or of a type derived from t; without one in this category the
        /// default category's table of the same category type, unless asked not to.
        /// </summary>
        public ControlTable GetControlTable(Type t, bool getFromDefaultControlCategoryIfMissing = true)
        {
            var table = GetControlTableInThisCategoryCheckInheritance(t);
            if (table == null && getFromDefaultControlCategoryIfMissing && !_default && Collection != null)
                table = GetDefault(Collection, _categoryType).GetControlTableInThisCategoryCheckInheritance(t);
            return table;
        }

        public T GetControlTable<T>() where T : ControlTable => (T)GetControlTable(typeof(T));

        public ControlTable GetControlTableInThisCategoryCheckInheritance(Type t)
        {
            if (t == null)
                return null;
            if (_controlTables.TryGetValue(t, out var table))
                return table;
            return _controlTables.Values.FirstOrDefault(t.IsInstanceOfType);
        }

        public bool ContainsControlTable(ControlTable table) => _controlTables.Values.Contains(table);

        /// <summary>
        /// Puts the table into this category in place of the one of its type, so that a change to
        /// it touches this category only (callers add a clone of an inherited table).
        /// </summary>
        public void AddControlTable(ControlTable table)
        {
            _controlTables[table.GetType()] = table;
            table.PropertyChanged += table_PropertyChanged;
        }

        #endregion

        /// <summary>
        /// A copy with copies of the tables, under a new Guid and not the default.
        /// </summary>
        public IControlCategory Clone()
        {
            var clone = (ControlCategory)MemberwiseClone();
            clone.ClearEventHandlers();
            clone.ItemChanged = null;
            clone._controlTables = _controlTables.ToDictionary(kv => kv.Key, kv => (ControlTable)kv.Value.MemberwiseClone());
            foreach (var table in clone._controlTables.Values)
                table.PropertyChanged += clone.table_PropertyChanged;
            clone._guid = Guid.NewGuid();
            clone._default = false;
            return clone;
        }

        public override string ToString() => _name;

        #region Project item

        public event EventHandler ItemChanged;

        public bool IsChanged() => _changed;

        public void SetSaved() => _changed = false;

        public void ProjectLoaded(IProject project)
        {
            Collection = project;
            if (ControlCategoryNo == 0)
                ControlCategoryNo = project.GetItems<ControlCategory>().Max(c => c.ControlCategoryNo) + 1;
        }

        private void table_PropertyChanged(object sender, PropertyChangedEventArgs e) => onChanged("ControlTables");

        private void onChanged(string propertyName)
        {
            _changed = true;
            NotifyPropertyChanged(propertyName);
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Categories of a project

        /// <summary>
        /// The project's default category of the type; a project that has none gets one.
        /// </summary>
        public static ControlCategory GetDefault(IProject project, ControlCategoryType categoryType = ControlCategoryType.ControlCategory)
        {
            if (project == null)
                return null;
            var category = project.GetItems<ControlCategory>().FirstOrDefault(c => c.Default && c.CategoryType == categoryType);
            if (category == null)
            {
                category = new ControlCategory(categoryType == ControlCategoryType.ControlCategory ? "Default" : "Default domain settings", categoryType, true);
                project.AddItem(category);
                category.ProjectLoaded(project);
            }
            return category;
        }

        /// <summary>
        /// The default category of every category type.
        /// </summary>
        public static ControlCategory[] GetDefaultArray(IProject project)
        {
            return Enum.GetValues(typeof(ControlCategoryType)).Cast<ControlCategoryType>().Select(t => GetDefault(project, t)).ToArray();
        }

        /// <summary>
        /// The active project's categories of the type, by Guid.
        /// </summary>
        public static IDictionary<Guid, ControlCategory> GetProjectControlCategories(ControlCategoryType categoryType)
        {
            var project = Service<IProjectService>.Get().ActiveProject;
            if (project == null)
                return new Dictionary<Guid, ControlCategory>();
            GetDefault(project, categoryType);
            return project.GetItems<ControlCategory>().Where(c => c.CategoryType == categoryType).ToDictionary(c => c.Guid);
        }

        /// <summary>
        /// For each category of the project, the tables whose properties differ from their declared
        /// defaults and the names of those properties; tables described by an excluded name are
        /// skipped, and categories without such tables are left out.
        /// </summary>
        public static IDictionary<ControlCategory, IDictionary<ControlTable, ISet<string>>> GetNonDefaultSettings(IProject project, ISet<string> excludedTables)
        {
            var result = new Dictionary<ControlCategory, IDictionary<ControlTable, ISet<string>>>();
            foreach (var category in project.GetItems<ControlCategory>())
            {
                var tables = new Dictionary<ControlTable, ISet<string>>();
                foreach (var table in category.ControlTables)
                {
                    if (excludedTables.Contains(ControlTableManager.GetDescription(table.GetType())))
                        continue;
                    var names = new HashSet<string>();
                    foreach (var property in ControlTableManager.GetSerializableProperties(table.GetType(), true))
                    {
                        var defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                        if (defaultValue != null && !Equals(defaultValue.Value, property.GetValue(table, null)))
                            names.Add(property.Name);
                    }
                    if (names.Count > 0)
                        tables.Add(table, names);
                }
                if (tables.Count > 0)
                    result.Add(category, tables);
            }
            return result;
        }

        #endregion
    }
}
