/*
 * Finds classes marked with ControlTableAttribute, keeps them in a static registry and builds
 * default instances of them. LoadControlTables fills the registry once by scanning the calling
 * assembly and, recursively, its referenced assemblies whose names start with TELDEVEX. Each
 * inheritance chain keeps only its most derived type. GetControlTables, CreateControlTables and
 * the name-based CreateControlTable need that load to have run first. Each instance is built in
 * this order: public parameterless constructor, OnDeserializing callback, attribute defaults, then
 * OnDeserialized. A second static dictionary caches instances for CreateOrGetControlTable until
 * ClearControlTables empties it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Applications;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public static class ControlTableManager
    {
        /// <summary>
        /// Registry of control table types and their attributes; null means LoadControlTables has
        /// not yet succeeded.
        /// </summary>
        private static Dictionary<Type, ControlTableAttribute> _controlTables;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Instance cache for CreateOrGetControlTable, keyed by the requested type, with each
        /// table's OnDeserialized method kept beside it.
        /// </summary>
        private static Dictionary<Type, Tuple<ControlTable, MethodInfo>> _controlTableInstances;
        /// <summary>
        /// Types queued by AddControlTable; the set ignores duplicates, and every assembly scan
        /// includes these types.
        /// </summary>
        private static readonly HashSet<Type> _additionalTypes = new HashSet<Type>();
        public static void AddControlTable(Type type)
        {
            _additionalTypes.Add(type);
            // Before loading, the type is only queued. After loading, it is added directly when
            // neither it nor a subclass is registered yet; a registered base type is not removed
            // on this path. The attribute stored is null if the type lacks one.
            if (_controlTables != null && !(_controlTables.ContainsKey(type) || _controlTables.Keys.Any(t => t.IsSubclassOf(type))))
            {
                var controlTableAttribute = Attribute.GetCustomAttribute(type, typeof(ControlTableAttribute)) as ControlTableAttribute;
                _controlTables.Add(type, controlTableAttribute);
            }
        }

        /// <summary>
        /// GetCallingAssembly yields the assembly of the code that called this method, so the scan
        /// starts there.
        /// </summary>
        public static void LoadControlTables()
        {
            LoadControlTables(Assembly.GetCallingAssembly());
        }

        // use this method to load control tables from an assembly
        internal static void LoadControlTables(Assembly callingAssembly)
        {
            // Only the first successful call loads. If loading throws, _controlTables stays null,
            // so a later call retries.
            if (_controlTables != null)
                return;

            var checkedAssemblies = new List<string>();
            try
            {
                _controlTables = GetControlTables(callingAssembly, checkedAssemblies);
            }
            catch (Exception exception)
            {
                Log.Warn("Exception when loading Control Tables.", exception);
                // GetTypes throws ReflectionTypeLoadException with one loader exception per
                // failing type; each is logged before the bare throw rethrows the original
                // exception.
                var re = exception as ReflectionTypeLoadException;
                if (re != null)
                {
                    foreach (var cause in re.LoaderExceptions)
                    {
                        Log.Warn("Exception:", cause);
                    }
                }
                throw;
            }
        }

        internal static Dictionary<Type, ControlTableAttribute> GetControlTables()
        {
            if (_controlTables == null)
                throw new InvalidOperationException("Control tables have not been loaded");

            return _controlTables;
        }
        /// <summary>
        /// method to get all loaded control tables recursevly
        /// </summary>
        private static Dictionary<Type, ControlTableAttribute> GetControlTables(Assembly asm, List<string> checkedAssemblies)
        {
            var result = new Dictionary<Type, ControlTableAttribute>();
            // The regional filter applies only when results from a referenced assembly are merged
            // in. Types of the starting assembly, and queued types at the top level, are never
            // filtered by ExcludeInRegwise.
            var isRegionalApp = ProgramBase.IsRegionalApplication();
            if (asm != null)
            {
                // _additionalTypes joins every assembly scan, so queued types are seen at each
                // level of the recursion and merged like found types. Scanned types are added only
                // when their attribute has AddAutomatically set; queued types need only the attribute.
                foreach (var type in asm.GetTypes().Union(_additionalTypes).ToList())
                {
                    var ca = Attribute.GetCustomAttribute(type, typeof(ControlTableAttribute)) as ControlTableAttribute;
                    if (ca != null && (ca.AddAutomatically || _additionalTypes.Contains(type)))
                    {
                        addControlTableToResults(result, type, ca);
                    }
                }

                foreach (var assemblyName in asm.GetReferencedAssemblies())
                {
                    // Only referenced assemblies whose full name starts with TELDEVEX, in any
                    // case, are followed. checkedAssemblies is shared across the recursion, so
                    // each one is loaded once and reference cycles end.
                    if (assemblyName.FullName.ToUpper().StartsWith("TELDEVEX") && !checkedAssemblies.Contains(assemblyName.FullName))
                    {
                        checkedAssemblies.Add(assemblyName.FullName);
                        // Assembly.Load failures propagate up to the catch in LoadControlTables
                        // and abort the whole load.
                        var referencedAssemblyData = GetControlTables(Assembly.Load(assemblyName.FullName), checkedAssemblies);
                        foreach (var typeInfo in referencedAssemblyData)
                        {
                            if (!isRegionalApp || !typeInfo.Value.ExcludeInRegwise)
                            {
                                addControlTableToResults(result, typeInfo.Key, typeInfo.Value);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps one entry per inheritance chain, the most derived. The first loop walks from t up
        /// its base chain and removes the first of those types already present; this includes t
        /// itself, so a repeated type gets the new attribute. The second loop stops if a strict
        /// subclass of t is still present. For example, with {Base} present, adding Derived removes
        /// Base and adds Derived. Adding Base afterwards finds Derived's base chain contains Base
        /// and returns. t must be a class whose chain ends at object.
        /// </summary>
        private static void addControlTableToResults(Dictionary<Type, ControlTableAttribute> result, Type t, ControlTableAttribute ca)
        {
            var tInheriting = t;
            var found = false;
            while (!found && tInheriting != typeof(object))
            {
                foreach (var type in result.Keys)
                {
                    if (type.Equals(tInheriting))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    tInheriting = tInheriting.BaseType;
                }
            }
            if (found)
            {
                result.Remove(tInheriting);
            }

            // The early return ends the enumeration, so result is never changed while its keys are
            // iterated.
            foreach (var type in result.Keys)
            {
                tInheriting = type.BaseType;
                while (tInheriting != typeof(object))
                {
                    if (tInheriting.Equals(t))
                    {
                        // The type has already been added
                        return;
                    }

                    tInheriting = tInheriting.BaseType;
                }
            }

            result.Add(t, ca);
        }

        // if the input dictionary is empty all control tables are created with their default values
        internal static void CreateControlTables(Dictionary<Type, ControlTable> createdControlTables, ControlCategoryType category)
        {
            // A null dictionary is rejected because new tables are added to it and replaced
            // entries are removed from it.
            if (createdControlTables == null)
                throw new ArgumentNullException();

            var controlTables = GetControlTables();
            foreach (var type in controlTables.Keys)
            {
                controlTables.TryGetValue(type, out var ca);
                object createdControlTable = null;
                Type inheritingType = null;
                // Finds the first existing entry whose key is this type or one of its bases or
                // interfaces.
                foreach (var ctInh in createdControlTables.Keys)
                {
                    if (ctInh.IsAssignableFrom(type))
                    {
                        createdControlTable = createdControlTables[ctInh];
                        inheritingType = ctInh;
                        break;
                    }
                }
                ControlTable ct = null;
                // Only types of the requested category are created, and only when no entry of
                // exactly this type exists. A match found above is therefore a strict ancestor,
                // never the new type itself.
                if (!createdControlTables.ContainsKey(type) && category == ca.Category)
                {
                    ct = CreateControlTable(type);
                    createdControlTables.Add(type, ct);
                }
                // Example: the input holds {BaseTable: loaded}, and DerivedTable : BaseTable is
                // registered in this category. DerivedTable is created with defaults, and the
                // BaseTable instance and the new table are passed to CopyProperties.Copy. The
                // BaseTable entry is then removed, so only the derived table remains.
                if (createdControlTable != null && ct != null)
                {
                    CopyProperties.Copy(createdControlTable, ct);
                    createdControlTables.Remove(inheritingType);
                }
            }
        }

        // use only for getting overridable base control table (for DomainLayer context)
        internal static object CreateOrGetControlTable(Type t)
        {
            // The OnDeserialized method is discarded, so this overload never invokes that callback
            // on a newly created table.
            return CreateOrGetControlTable(t, out var dummy);
        }

        // use only for getting overridable base control table (for DomainLayer context)
        internal static ControlTable CreateOrGetControlTable(Type t, out MethodInfo onDeserialized)
        {
            if (_controlTableInstances == null)
                _controlTableInstances = new Dictionary<Type, Tuple<ControlTable, MethodInfo>>();

            // A cached instance of t, or of any type derived from t or implementing it, is
            // returned instead of a new one.
            foreach (var type in _controlTableInstances.Keys)
            {
                if (t.IsAssignableFrom(type))
                {
                    var tuple = _controlTableInstances[type];
                    onDeserialized = tuple.Item2;
                    return tuple.Item1;
                }
            }

            // This overload does not run OnDeserialized; the method is cached and handed back so
            // the caller can run it.
            var ct = CreateControlTable(t, out onDeserialized);
            _controlTableInstances.Add(t, new Tuple<ControlTable, MethodInfo>(ct, onDeserialized));
            return ct;
        }

        // used by DomainLayer applications to get one specific control table
        internal static ControlTable CreateControlTable(string name)
        {
            // Reads _controlTables directly, so loading must have happened. Matching is a
            // case-sensitive substring test on the simple type name, and the first matching key
            // wins. For example, "Table" matches any registered type whose name contains it.
            var controlTableType = _controlTables.Keys.FirstOrDefault(ct => ct.Name.Contains(name));
            if (controlTableType != null)
            {
                return CreateControlTable(controlTableType);
            }
            return null;
        }

        // used by DomainLayer applications to get one specific control table
        public static ControlTable CreateControlTable(Type t)
        {
            MethodInfo onDeserialized;
            var table = CreateControlTable(t, out onDeserialized);

            // OnDeserialized runs last, after defaults are applied, with a StreamingContext of
            // state Other.
            if (onDeserialized != null)
                onDeserialized.Invoke(table, new object[] { new StreamingContext(StreamingContextStates.Other) });

            return table;
        }

        internal static ControlTable CreateControlTable(Type t, out MethodInfo onDeserialized)
        {
            if (!typeof(ControlTable).IsAssignableFrom(t))
            {
                throw new Exception("Type " + t.Name + " does not inherit from class ControlTable");
            }

            // Only a public parameterless instance constructor is found by this lookup.
            var constructor = t.GetConstructor(new Type[0]);
            if (constructor == null)
            {
                throw new HeurekaModelErrorException(string.Format("Type {0} has no default constructor", t));
            }

            MethodInfo onDeserializing = null;
            onDeserialized = null;
            // Only non-public instance methods are searched: private methods declared on base
            // classes are not returned, protected ones are, and public callbacks are ignored. At
            // most one method per attribute is allowed, and it must take exactly one
            // StreamingContext.
            foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (Attribute.GetCustomAttribute(method, typeof(OnDeserializedAttribute)) != null)
                {
                    if (onDeserialized != null)
                    {
                        throw new HeurekaModelErrorException(string.Format("Type {0} has multiple methods marked with the OnDeserializedAttribute", t));
                    }

                    var parameters = method.GetParameters();
                    if (parameters.Length != 1 ||
                        parameters[0].ParameterType != typeof(StreamingContext))
                    {
                        throw new HeurekaModelErrorException(string.Format("Deserialization method for Type {0} has wrong number of parameters", t));
                    }
                    onDeserialized = method;
                }

                if (Attribute.GetCustomAttribute(method, typeof(OnDeserializingAttribute)) != null)
                {
                    if (onDeserializing != null)
                    {
                        throw new HeurekaModelErrorException(string.Format("Type {0} has multiple methods marked with the OnDeserializingAttribute", t));
                    }

                    var parameters = method.GetParameters();
                    if (parameters.Length != 1 ||
                        parameters[0].ParameterType != typeof(StreamingContext))
                    {
                        throw new HeurekaModelErrorException(string.Format("Deserializing method for Type {0} has wrong number of parameters", t));
                    }
                    onDeserializing = method;
                }
            }

            var controlTable = constructor.Invoke(new Type[0]) as ControlTable;

            // OnDeserializing runs before defaults, so defaults overwrite anything it sets on
            // writable serializable properties.
            if (onDeserializing != null)
                onDeserializing.Invoke(controlTable, new object[] { new StreamingContext(StreamingContextStates.Other) });

            // Passing false selects writable properties only, since defaults are set through their
            // setters.
            foreach (var p in GetSerializableProperties(t, false))
            {
                ResetToDefault(p, controlTable);
            }

            return controlTable;
        }

        /// <summary>
        /// Properties with neither attribute keep the value their constructor gave them.
        /// </summary>
        internal static void ResetToDefault(PropertyInfo pi, object controlTable)
        {
            var dva = Attribute.GetCustomAttribute(pi, typeof(DefaultValueAttribute)) as DefaultValueAttribute;
            if (dva != null)
            {
                // An int default on a Color property is read as packed ARGB. For example,
                // -16777216 (0xFF000000) gives alpha 255 with red, green and blue 0, which is
                // opaque black.
                if (pi.PropertyType == typeof(Color) && (dva.Value is int))
                {
                    Color color = Color.FromArgb((int)dva.Value);
                    pi.SetValue(controlTable, color, null);
                }
                else
                    pi.SetValue(controlTable, dva.Value, null);
            }
            // An object default (ObjectDefaultValues) is a new object of its type for each table.
            else if (Attribute.GetCustomAttribute(pi, typeof(ObjectDefaultValuesAttribute)) is ObjectDefaultValuesAttribute oda)
                pi.SetValue(controlTable, oda.Value, null);
        }

        /// <summary>
        /// Scans public properties. With read true a getter is required, otherwise a setter;
        /// &amp;&amp; binds tighter than ||. Without a SerializablePropertyAttribute, a property is
        /// included unless Browsable(false); a Browsable(false) property is still included for
        /// writing when it is Obsolete. With the attribute, only its Serializable flag decides, and
        /// Browsable is ignored.
        /// </summary>
        public static List<PropertyInfo> GetSerializableProperties(Type t, bool read)
        {
            var result = new List<PropertyInfo>();
            foreach (var pi in t.GetProperties())
            {
                if (read && !pi.CanRead || !read && !pi.CanWrite)
                    continue;

                var ca = pi.GetAttribute<SerializablePropertyAttribute>();
                if (ca == null)
                {
                    var browsable = Attribute.GetCustomAttribute(pi, typeof(BrowsableAttribute)) as BrowsableAttribute;
                    if (browsable == null || (browsable.Browsable))
                    {
                        result.Add(pi);
                    }
                    else if (!read && Attribute.GetCustomAttribute(pi, typeof(ObsoleteAttribute)) != null)
                    {
                        result.Add(pi);
                    }
                }
                else if (ca.Serializable)
                {
                    result.Add(pi);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the DescriptionAttribute text when present, otherwise the type's simple name.
        /// </summary>
        public static string GetDescription(Type t)
        {
            var da = Attribute.GetCustomAttribute(t, typeof(DescriptionAttribute)) as DescriptionAttribute;
            if (da != null)
            {
                return da.Description;
            }

            return t.Name;
        }

        public static void ClearControlTables()
        {
            // Only the instance cache is emptied; the registry and queued types stay, and the call
            // does nothing if no instance was ever cached.
            _controlTableInstances?.Clear();
        }
    }
}
