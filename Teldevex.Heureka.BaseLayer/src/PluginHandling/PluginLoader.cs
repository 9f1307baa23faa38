/*
 * Finds plugin types by reflection and creates plugin instances on request.
 * GeneratePluginTypesDict scans every DLL in a "Plugins" folder beside this assembly and in a
 * common plugin folder. It also scans already-loaded assemblies whose full name starts with the
 * product prefix, and records the usable public types by full name in _pluginTypes for the two
 * lookup methods. GetPlugins builds instances of classes assignable to the requested type from
 * that type's own assembly and from both folders, caching each list per type under a lock; the
 * generic overloads cast those same lists. Most load and reflection failures are swallowed, so a
 * bad DLL gives fewer results rather than an error.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.PluginHandling;

public static class PluginLoader {
    /// <summary>
    /// Per-type cache of plugin instances; every caller of an uncached type gets the same instances
    /// until forceRefresh rebuilds the entry.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, IList<IPlugin>> Models = new();

    /// <summary>
    /// Serialises GetPlugins so only one thread scans folders and constructs plugins at a time;
    /// _pluginTypes is not guarded by it.
    /// </summary>
    private static readonly object _concLock = new object();

    /// <summary>
    /// Keyed by Type.FullName, so a type seen later overwrites an earlier one with the same name;
    /// already-loaded assemblies are scanned last and therefore win.
    /// </summary>
    private static readonly IDictionary<string, Type> _pluginTypes = new Dictionary<string, Type>();

    public static void GeneratePluginTypesDict() {
        void addTypesFromAssembly(Assembly assembly) {
            if (assembly == null) {
                return;
            }

            foreach (Type type in assembly.GetTypes()) {
                try {
                    // Keeps only public, top-level, concrete types; nested types are dropped even
                    // when public.
                    if (type.IsAbstract || type.IsInterface || type.IsNested || type.IsNestedPrivate || type.IsNotPublic) {
                        continue;
                    }
                    ConstructorInfo constr = type.GetConstructor(Type.EmptyTypes);

                    // Enums and primitives are admitted explicitly because
                    // GetConstructor(Type.EmptyTypes) does not report a parameterless constructor
                    // for them.
                    if (type.IsPrimitive || type.IsEnum || constr != null) {
                            _pluginTypes[type.FullName] = type;

                    }
                } catch (Exception) {
                    
                }
            }
        }

        // Clearing makes each call a full rebuild instead of an accumulation, though assemblies
        // loaded by earlier calls stay loaded.
        _pluginTypes.Clear();

        string checkPath = GetPluginFolderInAssemblyDirectory();
        // Also creates the common plugin folder if it does not exist yet.
        string pluginPath = CreatePluginFolderInCommonDirectory();

        foreach (string path in new[] { checkPath, pluginPath }) {
            if (Directory.Exists(path)) {
                DirectoryInfo dir = new DirectoryInfo(path);
                if (dir.Exists) {
                    FileInfo[] fi = dir.GetFiles("*.dll");
                    if (fi.Length == 0) { continue; }

                    foreach (FileInfo file in fi) {
                        try {
                            Assembly asm = Assembly.LoadFrom(file.FullName);
                            addTypesFromAssembly(asm);

                        } catch (Exception) {
                        }
                    }
                }
            }
        }

        //Load from already loaded, this handles the "common" dlls
        foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
            // Assemblies outside the product prefix are never added, even if they are already
            // loaded.
            if (asm.FullName.StartsWith("Teldevex.Heureka")) {
                addTypesFromAssembly(asm);
            }
        }
    }

    public static Type? GetInternalPluginTypeFromFullName(string fullname) {
        Type? type = null;
        _pluginTypes.TryGetValue(fullname, out type);
        return type;
    }

    public static Type[] GetInternalPluginTypes() {
        return _pluginTypes.Values.ToArray();
    }

    /// <summary>
    /// Exact, case-sensitive match on Name; the first match wins, in load order: the type's own
    /// assembly, then the assembly folder, then the common folder. Returns null when nothing
    /// matches.
    /// </summary>
    public static IPlugin? GetPlugin(Type type, string name, bool forceRefresh = false) {
        return GetPlugins(type, forceRefresh).FirstOrDefault(p => p.Name == name);
    }

    public static T? GetPlugin<T>(string name, bool forceRefresh = false) where T : class, IPlugin {
        return GetPlugins<T>(forceRefresh).FirstOrDefault(p => p.Name == name);
    }

    /// <summary>
    /// Tries each argument list in order and uses the first one for which a public or non-public
    /// constructor matches the arguments' runtime types. For example, lists ("a", 1) then () try a
    /// (string, int) constructor first, then the parameterless one. Throws if type is null or no
    /// list matches; a null argument fails at GetType.
    /// </summary>
    public static T ConstructInstance<T>(Type type, params object[][] paramLists) {
        if (type != null) {
            foreach (object[] parms in paramLists) {
                Type[] types = parms.Select(o => o.GetType()).ToArray();

                ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
                if (constructor != null) {
                    return (T)constructor.Invoke(parms);
                }
            }
        }
        throw new Exception("No model selected");
    }

    public static IList<IPlugin> GetPlugins(Type type, bool forceRefresh = false) {
        lock (_concLock) {
            // The cached list itself is returned, so changes a caller makes to it change the
            // cache.
            if (!forceRefresh && Models.ContainsKey(type)) {
                return Models[type];
            }

            string checkPath = GetPluginFolderInAssemblyDirectory();
            string pluginPath = CreatePluginFolderInCommonDirectory();
            IList<IPlugin> retvals = new List<IPlugin>();

            // Scans the requested type's own assembly first; construction errors from here are not
            // caught and reach the caller.
            foreach (IPlugin plugin in LoadPluginFromAssembly(type, Assembly.GetAssembly(type).Location)) {
                retvals.Add(plugin);
            }

            foreach (string path in new[] { checkPath, pluginPath }) {
                if (Directory.Exists(path)) {
                    foreach (IPlugin plugin in LoadPluginsFromPath(type, path)) {
                        retvals.Add(plugin);
                    }
                }
            }

            // Empty results are cached too, so later plugins are only found with forceRefresh.
            Models[type] = retvals;

            return retvals;
        }
    }

    /// <summary>
    /// Get the assembly full name that contains type t.
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    private static string assemblyNameFromType(Type t) {
        return Assembly.GetAssembly(t).GetName().FullName;
    }

    /// <summary>
    /// Get the assembly full name that contains instance of object o.
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    private static string assemblyNameFromType(object o) {
        return Assembly.GetAssembly(o.GetType()).GetName().FullName;
    }

    public static IList<T> GetPlugins<T>(bool forceRefresh = false) where T : class, IPlugin {
        // Each call builds a new typed list over the cached instances.
        return GetPlugins(typeof(T), forceRefresh).Cast<T>().ToList();
    }

    private static IList<IPlugin> LoadPluginsFromPath(Type type, string path) {
        IList<IPlugin> retvals = new List<IPlugin>();
        // If any DLL throws, for example in a plugin constructor, the remaining DLLs in this
        // folder are skipped and the plugins gathered so far are returned.
        try {
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists) {
                return retvals;
            }

            //references to assemblies
            FileInfo[] fi = dir.GetFiles("*.dll");
            if (fi.Length == 0) {
                return retvals;
            }

            foreach (FileInfo file in fi) {
                IList<IPlugin> ipli = LoadPluginFromAssembly(type, file.FullName);
                retvals.AddRange(ipli);
            }

        } catch (Exception) {
        }
        return retvals;
    }

    private static IList<T> LoadPluginsFromPath<T>(string path) where T : class, IPlugin {
        return LoadPluginsFromPath(typeof(T), path).Cast<T>().ToList();
    }

    private static IList<IPlugin> LoadPluginFromAssembly(Type pluginType, string filename) {
        IList<IPlugin> retvals = new List<IPlugin>();

        Assembly asm;
        try {
            // A file that cannot be loaded as an assembly simply contributes no plugins.
            asm = Assembly.LoadFrom(filename);
        } catch {
            return retvals;
        }

        foreach (Type type in getLoadableTypes(asm)) {
            // The candidate must be assignable to both the requested type and IPlugin. Classes
            // without a parameterless constructor are skipped.
            if (type.IsClass && !type.IsAbstract && pluginType.IsAssignableFrom(type) && typeof(IPlugin).IsAssignableFrom(type)) {
                ConstructorInfo constr = type.GetConstructor(Type.EmptyTypes);

                if (constr == null) {
                    continue;
                }

                IPlugin plugin = constr.Invoke(null) as IPlugin;
                if (plugin is not null) {
                    retvals.Add(plugin);
                }

            }

        }
        return retvals;
    }

    private static IEnumerable<Type> getLoadableTypes(Assembly assembly) {
        try {
            return assembly.GetTypes();
        } catch (ReflectionTypeLoadException ex) {
            // When some types fail to load, the types that did load are still used and the null
            // entries are dropped.
            return ex.Types.Where(t => t != null)!;
        }
    }

    private static IList<T> LoadPluginFromAssembly<T>(string filename) where T : class, IPlugin {
        return LoadPluginFromAssembly(typeof(T), filename).Cast<T>().ToList();
    }

    /// <summary>
    /// Create string file path for plugin directory -- the plugins must be located in the same directory as this dll in a directory called 
    /// "Plugins".
    /// </summary>
    /// <returns></returns>
    private static string GetPluginFolderInAssemblyDirectory() {
        // Resolved from this library's own location, not the host executable's.
        return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins");
    }

    private static string CreatePluginFolderInCommonDirectory() {
        string pluginPath = AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Plugins");
        // Has no effect when the folder already exists.
        Directory.CreateDirectory(pluginPath);
        return pluginPath;
    }
}
