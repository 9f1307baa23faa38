/*
 * Finds, creates and caches plugin objects that implement a requested IPlugin-derived interface.
 * GetPlugins builds one list per interface from three sources in order: the interface's own
 * assembly, a Plugins folder beside the executing assembly, and a shared Plugins folder from the
 * directory settings, which is created if absent. Both loaders take every concrete class
 * assignable to the interface and create it through a parameterless constructor or, failing that,
 * one taking a ProductionModelControlTable. Lists stay cached under a lock until forceRefresh
 * rebuilds them, and GetPlugin picks one entry by name.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.PluginHandling
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HiddenPluginAttribute : Attribute { }

    public static class PluginLoader
    {
        /// <summary>
        /// Keyed by the requested interface type, not the plugin class; GetPlugins hands out the
        /// stored list itself, so all callers asking for the same interface share one set of
        /// instances.
        /// </summary>
        private static readonly Dictionary<Type, IList<IPlugin>> _models = new DictionarySerializable<Type, IList<IPlugin>>();
        private static readonly object _concLock = new object();
        private static OutputWindowPane _outputWindow = null;

        /// <summary>
        /// Fetches the General pane on first use and keeps it, so the lookup happens only once a
        /// load failure is reported.
        /// </summary>
        private static OutputWindowPane OutputWindowPane => _outputWindow ?? (_outputWindow = OutputWindow.Instance.GetPane("General"));

        /// <summary>
        /// Returns the first plugin in discovery order whose Name equals name exactly, so a plugin
        /// from T's own assembly wins over a same-named one from a folder; returns null when
        /// nothing matches.
        /// </summary>
        public static T GetPlugin<T>(string name, bool forceRefresh = false) where T : class, IPlugin
        {
            return GetPlugins<T>(forceRefresh).FirstOrDefault(p => p.Name == name) as T;
        }

        /// <summary>
        /// Tries each argument list in turn and invokes the first public or non-public instance
        /// constructor whose parameter types exactly match the runtime types of that list's values;
        /// for example lists {} and {table} use the parameterless constructor if present, else the
        /// one taking the table's type.
        /// </summary>
        public static T ConstructInstance<T>(Type type, params object[][] paramLists)
        {
            if (type != null)
            {
                foreach (object[] paramList in paramLists)
                {
                    Type[] paramTypes = paramList.Select(o => o.GetType()).ToArray();
                    ConstructorInfo constuctorInfo = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, paramTypes, null);
                    if (constuctorInfo != null)
                        return (T)constuctorInfo.Invoke(paramList);
                }
            }
            // Reached both when type is null and when no list matched a constructor.
            throw new Exception("No model selected");
        }

        public static IList<IPlugin> GetPlugins<T>(bool forceRefresh = false) where T : class, IPlugin
        {
            Type type = typeof(T);
            // The lock serialises cache reads and rebuilds.
            lock (_concLock)
            {
                // A cached list is returned even if empty; only forceRefresh causes a rescan,
                // which replaces the entry with fresh instances.
                if (!forceRefresh && _models.ContainsKey(type))
                    return _models[type];
                string pluginDirectory = getPluginFolderInAssemblyDirectory();
                string commonPluginDirectory = createPluginFolderInCommonDirectory();
                IList<IPlugin> plugins = new List<IPlugin>();
                // Plugins declared in the assembly that defines T come first in the list.
                foreach (var plugin in LoadPluginFromAssembly<T>(Assembly.GetAssembly(type).Location))
                    plugins.Add(plugin as IPlugin);
                // A class found in more than one of these places yields one instance per place.
                foreach (string directory in new string[] { pluginDirectory, commonPluginDirectory })
                {
                    if (Directory.Exists(directory))
                    {
                        foreach (var plugin in LoadPluginsFromPath<T>(directory))
                            plugins.Add(plugin as IPlugin);
                    }
                }
                _models[type] = plugins;
                return plugins;
            }
        }

        private static IList<T> LoadPluginsFromPath<T>(string path) where T : class, IPlugin
        {
            IList<T> classalgTypes = new List<T>();
            try
            {
                DirectoryInfo pathInfo = new DirectoryInfo(path);
                if (!pathInfo.Exists)
                    return classalgTypes;

                var filepaths = pathInfo.GetFiles("*.dll");
                if (filepaths.Length > 0)
                {
                    foreach (FileInfo file in filepaths)
                    {
                        try
                        {
                        Type intfType = typeof(T);
                        Assembly assembly = Assembly.LoadFrom(file.FullName);    //load assembly with interfaces. 
                        if (assembly == null)
                            return classalgTypes;
                        foreach (Type type in assembly.GetTypes())
                        {
                            if (type.IsClass && !type.IsAbstract && intfType.IsAssignableFrom(type))
                            {
                                T instance = default(T);
                                // Constructor candidates in priority order, parameterless first;
                                // the break stops once one has produced an instance.
                                foreach (Type[] paramType in new Type[][] { new Type[0], new Type[] { typeof(ProductionModelControlTable) } })
                                {
                                    if (instance != null)
                                        break;
                                    ConstructorInfo constructorInfo = type.GetConstructor(paramType);
                                    if (constructorInfo != null)
                                    {
                                        // The array holds only nulls, so the control-table
                                        // constructor receives null.
                                        object[] arguments = new object[paramType.Length];
                                        instance = constructorInfo.Invoke(arguments) as T;
                                    }
                                }
                                if (instance != null)
                                    classalgTypes.Add(instance);
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            // A failing file is reported and skipped, and the remaining DLLs are
                            // still scanned.
                            Output($"Failed to load plugins from {file.FullName}: {ex.Message}\n");
                        }
                    }
                }
            }
            catch (Exception) { }
            // Errors outside the per-file handler are swallowed, and whatever was collected so far
            // is returned.
            return classalgTypes;
        }

        private static IList<T> LoadPluginFromAssembly<T>(string filename) where T : class, IPlugin
        {
            IList<T> classalgTypes = new List<T>();
            Type intfType = typeof(T);
            Assembly assembly = null;
            try
            {
                assembly = Assembly.LoadFrom(filename);    //load assembly with interfaces. 
                if (assembly == null)
                    return classalgTypes;
            }
            catch (Exception)
            {
                // A load failure yields an empty list; exceptions from GetTypes below are not
                // caught here and reach the GetPlugins caller.
                return classalgTypes;
            }
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsClass && !type.IsAbstract && intfType.IsAssignableFrom(type))
                {
                    T instance = default(T);
                    foreach (Type[] paramType in new Type[][] { new Type[0], new Type[] { typeof(ProductionModelControlTable) } })
                    {
                        if (instance != null)
                            break;
                        ConstructorInfo constructorInfo = type.GetConstructor(paramType);
                        if (constructorInfo != null)
                        {
                            object[] arguments = new object[paramType.Length];
                            instance = constructorInfo.Invoke(arguments) as T;
                        }
                    }
                    if (instance != null)
                        classalgTypes.Add(instance);
                }
            }
            return classalgTypes;
        }

        private static void Output(string text)
        {
            OutputWindowPane.OutputString(text);
        }

        private static string getPluginFolderInAssemblyDirectory()
        {
            // The Plugins folder next to the DLL holding this loader may not exist; GetPlugins
            // checks before scanning.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins");
        }

        private static string createPluginFolderInCommonDirectory()
        {
            // Runs on every rebuild; CreateDirectory does nothing when the folder already exists.
            string pluginFolder = AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Plugins");
            Directory.CreateDirectory(pluginFolder);
            return pluginFolder;
        }


    }
}
