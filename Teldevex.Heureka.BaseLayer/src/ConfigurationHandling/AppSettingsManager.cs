/*
 * Finds, creates and holds one instance of every settings category in the loaded assemblies and
 * gives static access to them. The single manager is created on first use of Instance, and its
 * constructor scans only the assemblies already loaded at that moment. Settings<T> and
 * Settings(Type) return the first category whose Configuration matches the requested type, and
 * SaveSettings calls Save on each category. It also relays a dialog-closed event raised through
 * DialogClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public class AppSettingsManager
    {
        private static AppSettingsManager _instance;
        private readonly IList<AppSettingsCategory> _settings;

        private AppSettingsManager()
        {
            _settings = new List<AppSettingsCategory>();

            foreach (var c in AppDomain.CurrentDomain.GetAssemblies().ToList())
            {
                loadAppSettingsFromAssembly(c);
            }
        }

        private void loadAppSettingsFromAssembly(Assembly ass)
        {
            // Assemblies whose full name contains DotSpatial are skipped without scanning.
            if (ass.FullName.Contains("DotSpatial"))
            {
                return;
            }

            Type interfaceType = typeof(AppSettingsCategory);
            try
            {
                // AppSettingsCategory and AppSettingsCategorySimple declare no public
                // parameterless constructor, so GetConstructor returns null and they are skipped,
                // like any other type without one.
                foreach (Type t in getLoadableTypes(ass).Where(interfaceType.IsAssignableFrom))
                {
                    ConstructorInfo constructor = t.GetConstructor(Type.EmptyTypes);
                    if (constructor != null)
                    {
                        AppSettingsCategory settings = constructor.Invoke(new object[0]) as AppSettingsCategory;
                        if (settings != null)
                        {
                            _settings.Add(settings);
                        }
                    }
                }
            }
            catch (ReflectionTypeLoadException)
            {
            }
        }

        private static IEnumerable<Type> getLoadableTypes(Assembly ass)
        {
            try
            {
                return ass.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Keeps the types that did load, since the entries for types that failed are null
                // in ex.Types.
                return ex.Types.Where(t => t != null);
            }
        }

        internal event EventHandler<EventArgs> _appSettingsDialogClosed;

        public static event EventHandler<EventArgs> AppSettingsDialogClosed
        {
            add
            {
                // Subscribing creates the manager, and so runs the assembly scan, if it does not
                // exist yet.
                lock (Instance)
                {
                    Instance._appSettingsDialogClosed += value;
                }
            }
            remove
            {
                lock (Instance)
                {
                    Instance._appSettingsDialogClosed -= value;
                }
            }
        }

        public static T Settings<T>()
        {
            return Instance.getSettings<T>();
        }

        public static object Settings(Type t)
        {
            return Instance.getSettings(t);
        }

        private static AppSettingsManager Instance
        {
            get { return (_instance = _instance ?? new AppSettingsManager()); }
        }

        private T getSettings<T>()
        {

            // Order follows assembly and type discovery, so when two categories match, the first
            // one found wins; returns default(T) when none match.
            return _settings.Select(s => s.Configuration).OfType<T>().FirstOrDefault();
        }

        private object getSettings(Type t)
        {
            // IsInstanceOfType also matches a base class or interface of the Configuration object;
            // returns null when none match.
            return _settings.Select(s => s.Configuration).FirstOrDefault(t.IsInstanceOfType);
        }

        public static IList<AppSettingsCategory> GetSettingsList()
        {
            // Returns the live list, so changes made by callers affect later lookups and saves.
            return Instance._settings;
        }

        internal static void DialogClosed()
        {
            if (Instance._appSettingsDialogClosed != null)
            {
                Instance._appSettingsDialogClosed(Instance, EventArgs.Empty);
            }
        }

        public static void SaveSettings()
        {
            // Reads the field instead of Instance so that saving never triggers the scan; before
            // first use nothing is saved.
            if (_instance != null)
            {
                _instance.save();
            }
        }

        private void save()
        {
            foreach (AppSettingsCategory s in _settings)
            {
                s.Save();
            }
        }
    }
}
