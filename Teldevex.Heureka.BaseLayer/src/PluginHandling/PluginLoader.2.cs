/*
 * Finds and instantiates plugin classes by reflection, from the assembly that declares a requested
 * base type and from two "Plugins" folders: one beside this library's assembly and one common
 * folder taken from settings. GetPlugins scans those places under a lock and caches the created
 * instances per requested type, so repeated calls share the same objects until forceRefresh
 * rebuilds them. GeneratePluginTypesDict separately builds a full-name lookup of constructible
 * public types, which the internal-type lookups read. ConstructInstance creates an object of a
 * chosen type from the first argument list that matches one of its constructors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.PluginHandling;

public static class PluginLoader
{
    /// <summary>
    /// Cache keyed by the requested base type; each value is the list of instances handed out for
    /// that type.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, IList<IPlugin>> Models = new();
    /// <summary>
    /// Serialises GetPlugins so that only one cache check and scan runs at a time.
    /// </summary>
    private static readonly object _concLock = new object();
    /// <summary>
    /// Filled only by GeneratePluginTypesDict; the lookups below return null or an empty array
    /// until it has run.
    /// </summary>
    private static readonly IDictionary<string, Type> _pluginTypes = new Dictionary<string, Type>();

    /// <summary>
    /// Rebuilds the full-name lookup from every DLL in both plugin folders, then from loaded
    /// assemblies whose full name starts with "Teldevex.Heureka"; a later assembly overwrites an
    /// earlier entry with the same full name.
    /// </summary>
    public static void GeneratePluginTypesDict()
    {
        // Keeps top-level public concrete types that have a public parameterless constructor;
        // primitives and enums are kept even without one. GetTypes sits outside the per-type try,
        // so a failure there drops the whole assembly, and in the folder loop the caller's catch
        // absorbs it.
        void addTypesFromAssembly(Assembly assembly)
        {
            if (assembly == null)
            {
                return;
            }

            foreach (var t in assembly.GetTypes())
            {
                try
                {
                    if (t.IsAbstract || t.IsInterface || t.IsNested || t.IsNestedPrivate || t.IsNotPublic)
                    {
                        continue;
                    }

                    var constr = t.GetConstructor(Array.Empty<Type>());

                    if (!t.IsPrimitive && !t.IsEnum && constr == null)
                    {
                        continue;
                    }

                    _pluginTypes[t.FullName] = t;
                }
                catch (Exception ex)
                {
                }
            }
        }

        // Cleared first so that the lookup reflects only this scan.
        _pluginTypes.Clear();
        string pluginDir = GetPluginFolderInAssemblyDirectory();
        // This call also creates the common plugin folder if it does not exist yet.
        string plugin2 = CreatePluginFolderInCommonDirectory();

        foreach (string dir in new[] { pluginDir, plugin2 })
        {
            if (!Directory.Exists(dir))
            {
                continue;
            }

            DirectoryInfo directory = new DirectoryInfo(dir);
            if (!directory.Exists)
            {
                continue;
            }

            FileInfo[] files = directory.GetFiles("*.dll");
            if (files.Length == 0)
            {
                continue;
            }

            foreach (FileInfo file in files)
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(file.FullName);
                    addTypesFromAssembly(assembly);
                }
                catch (Exception ex)
                {
                }
            }
        }
        
        // Loaded assemblies include those just loaded from the folders, so matching ones are
        // scanned again and their entries overwrite the earlier ones.
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (!assembly.FullName.StartsWith("Teldevex.Heureka"))
            {
                continue;
            }

            addTypesFromAssembly(assembly);
        }
    }

    /// <summary>
    /// Returns null for an unknown name; a null name makes TryGetValue throw.
    /// </summary>
    public static Type GetInternalPluginTypeFromFullName(string fullname)
    {
        Type t;
        _pluginTypes.TryGetValue(fullname, out t);
        return t;
    }

    public static Type[] GetInternalPluginTypes()
    {
        return _pluginTypes.Values.ToArray();
    }

    /// <summary>
    /// Searches the cached list for the type and returns the first plugin whose Name equals name,
    /// or null; forceRefresh rebuilds the whole list for that type.
    /// </summary>
    public static IPlugin GetPlugin(Type type, string name, bool forceRefresh = false)
    {
        return GetPlugins(type, forceRefresh).FirstOrDefault(p => p.Name == name);
    }

    public static T GetPlugin<T>(string name, bool forceRefresh = false) where T : class, IPlugin
    {
        return GetPlugins<T>(forceRefresh).FirstOrDefault(p => p.Name == name);
    }

    /// <summary>
    /// Tries the argument lists in order and invokes the first public or non-public instance
    /// constructor that fits the arguments' runtime types. For example, lists (settings) and () try
    /// a one-parameter constructor and then the parameterless one. A null entry in a list makes
    /// GetType throw. A null type and a type with no fitting constructor both throw the same "No
    /// model selected" exception.
    /// </summary>
    public static T ConstructInstance<T>(Type type, params object[][] paramLists)
    {
        string text = "No model selected";
        if (type != null)
        {
            foreach (object[] paramList in paramLists)
            {
                Type[] types = paramList.Select((object o) => o.GetType()).ToArray();
                ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
                if (constructor != null)
                {
                    return (T)constructor.Invoke(paramList);
                }
            }
        }

        throw new Exception(text);
    }

    /// <summary>
    /// Gets instances of all plugins of a given type. NOTE: Instances are cached, so repeated calls will return the same instance object.
    /// </summary>
    /// <param name="type">The type of plugin model to get, plugins which are subclasses of the given type will also be returned</param>
    /// <returns>List of plugin instances</returns>
    public static IList<IPlugin> GetPlugins(Type type, bool forceRefresh = false)
    {
        lock (_concLock)
        {
            // A cache hit returns the same list object, so changes made to it by one caller are
            // seen by later callers.
            if (!forceRefresh && Models.ContainsKey(type))
            {
                return Models[type];
            }

            string pluginFolder = GetPluginFolderInAssemblyDirectory();
            string plugin2 = CreatePluginFolderInCommonDirectory();
            IList<IPlugin> list = new List<IPlugin>();
            // The declaring assembly is scanned first, so its implementations come before folder
            // plugins; results are appended without removing duplicates.
            string t = Assembly.GetAssembly(type).Location;
            foreach (IPlugin item in LoadPluginFromAssembly(type, t))
            {
                list.Add(item);
            }

            foreach (string path in new[] { pluginFolder, plugin2 })
            {
                if (Directory.Exists(path))
                {
                    foreach (IPlugin item2 in LoadPluginsFromPath(type, path))
                    {
                        list.Add(item2);
                    }
                }
            }

            // Overwrites any earlier list for the type, so instances from a previous scan are no
            // longer handed out.
            Models[type] = list;
            return list;
        }
    }

    private static string assemblyNameFromType(Type t)
    {
        return Assembly.GetAssembly(t).GetName().FullName;
    }

    private static string assemblyNameFromType(object o)
    {
        return Assembly.GetAssembly(o.GetType()).GetName().FullName;
    }

    public static IList<T> GetPlugins<T>(bool forceRefresh = false) where T : class, IPlugin
    {
        return GetPlugins(typeof(T), forceRefresh).Cast<T>().ToList();
    }

    /// <summary>
    /// Any exception while listing the folder stops the scan; a DLL that fails to scan is skipped.
    /// Plugins found are still returned.
    /// </summary>
    private static IList<IPlugin> LoadPluginsFromPath(Type type, string path)
    {
        IList<IPlugin> result = new List<IPlugin>();
        try
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            if (!directoryInfo.Exists)
            {
                return result;
            }

            FileInfo[] files = directoryInfo.GetFiles("*.dll");
            if (files.Length == 0)
            {
                return result;
            }

            FileInfo[] array = files;
            foreach (FileInfo fileInfo in array)
            {
                // Exceptions from GetTypes or from a plugin constructor surface here and skip only
                // this DLL; plugins from earlier DLLs stay in the result.
                try
                {
                    IList<IPlugin> list = LoadPluginFromAssembly(type, fileInfo.FullName);
                    result.AddRange(list);
                }
                catch (Exception ex)
                {
                }
            }
        }
        catch (Exception ex)
        {
        }

        return result;
    }

    private static IList<T> LoadPluginsFromPath<T>(string path) where T : class, IPlugin
    {
        return LoadPluginsFromPath(typeof(T), path).Cast<T>().ToList();
    }

    /// <summary>
    /// Instantiates every concrete class in the file that derives from or implements type and has a
    /// public parameterless constructor. An unloadable file gives an empty list. Exceptions from
    /// GetTypes or from a constructor leave this method, so the rest of that assembly is not
    /// collected.
    /// </summary>
    private static IList<IPlugin> LoadPluginFromAssembly(Type type, string filename)
    {
        IList<IPlugin> result = new List<IPlugin>();
        Type baseType = type;

        Assembly asm;
        try
        {
            asm = Assembly.LoadFrom(filename);
        }
        catch (Exception ex)
        {
            return result;
        }

        Type[] types = asm.GetTypes();
        foreach (Type question in types)
        {
            if (!question.IsClass || question.IsAbstract)
            {
                continue;
            }

            // A null base type accepts every class; the IPlugin cast below still filters.
            bool flag = baseType == null || baseType.IsAssignableFrom(question);
            if (!flag)
            {
                continue;
            }

            IPlugin plugin = null;
            ConstructorInfo constructor = question.GetConstructor(Array.Empty<Type>());
            if (constructor != null)
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                object[] parameters2 = new object[parameters.Length];
                // The constructor was found with no parameter types, so the argument array is
                // always empty.
                plugin = constructor.Invoke(parameters2) as IPlugin;
            }

            // Classes that match the base type but do not implement IPlugin become null through
            // the cast and are dropped.
            if (plugin != null)
            {
                result.Add(plugin);
            }
        }

        return result;
    }

    private static IList<T> LoadPluginFromAssembly<T>(string filename) where T : class, IPlugin
    {
        return LoadPluginFromAssembly(typeof(T), filename).Cast<T>().ToList();
    }

    private static string GetPluginFolderInAssemblyDirectory()
    {
        // GetExecutingAssembly is this library's assembly, so the folder sits beside it and not
        // necessarily beside the application.
        return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins");
    }

    private static string CreatePluginFolderInCommonDirectory()
    {
        // CreateDirectory does nothing when the folder already exists.
        string directory = AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Plugins");
        Directory.CreateDirectory(directory);
        return directory;
    }
}
