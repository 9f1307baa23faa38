/*
 * Holds one instance of every concrete settings category found in the assemblies loaded when the
 * manager is first used, and lets callers look categories up by type, list them and save them all.
 * The singleton is created on first access to Instance, whose constructor scans every loaded
 * assembly and invokes each category's parameterless constructor, which in turn loads that
 * category's values. Assemblies loaded after that first access are not scanned. The dialog-closed
 * event is stored on the instance and raised through DialogClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.AppSettings
{
    public class AppSettingsManager
    {
        private static AppSettingsManager _instance;
        private readonly IList<AppSettingsCategory> _settings;

        internal event EventHandler<EventArgs> _appSettingsDialogClosed;

        private AppSettingsManager()
        {
            _settings = new List<AppSettingsCategory>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var a in assemblies)
            {
                loadAppSettingsFromAssembly(a);
            }
        }

        /// <summary>
        /// Assemblies whose full name contains the given text are skipped entirely; types without a
        /// public parameterless constructor are ignored.
        /// </summary>
        private void loadAppSettingsFromAssembly(Assembly asm)
        {
            if (asm.FullName != null && asm.FullName.Contains("DotSpatial"))
            {
                return;
            }
            var appType = typeof(AppSettingsCategory);
            try
            {
                var appTypes = getLoadableTypes(asm).Where(t => !t.IsAbstract && appType.IsAssignableFrom(t));
                foreach (var at in appTypes)
                {
                    var constr = at.GetConstructor(Type.EmptyTypes);
                    if (constr != null && constr.Invoke(new object[] { }) is AppSettingsCategory settings)
                    {
                        _settings.Add(settings);
                    }
                }
            }
            catch (ReflectionTypeLoadException)
            {}
            // Under Mono a type whose base cannot be set up fails only when it is tested, as in
            // Microsoft.Data.SqlClient; such an assembly holds no settings.
            catch (TypeLoadException)
            {}
        }

        /// <summary>
        /// When some types fail to load, the ones that did load are still returned, so one broken
        /// type does not hide the rest of the assembly.
        /// </summary>
        private static IEnumerable<Type> getLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// Occurs when the application settings dialog was closed.
        /// </summary>
        public static event EventHandler<EventArgs> AppSettingsDialogClosed
        {
            add
            {
                // Subscribing creates the instance, and with it runs the assembly scan, if it does
                // not exist yet.
                lock(Instance)
                {
                    Instance._appSettingsDialogClosed += value;
                }
            }
            remove
            {
                lock(Instance)
                {
                    Instance._appSettingsDialogClosed -= value;
                }
            }
        }

        /// <summary>
        /// Use this method to retrieve the settings for a particular type of <see cref="AppSettingsCategory"/>
        /// </summary>
        /// <typeparam name="T">The application settings type</typeparam>
        /// <returns>The app settings of the given type. If none is found, null is returned.</returns>
        public static T Settings<T>()
        {
            return Instance.getSettings<T>();
        }

        /// <summary>
        /// Use this method to retrieve the settings for a particular type of <see cref="AppSettingsCategory"/>
        /// </summary>
        /// <param name="t">The application settings type</param>
        /// <returns>The app settings of the given type. If none is found, null is returned.</returns>
        public static object Settings(Type t)
        {
            return Instance.getSettings(t);
        }

        private static AppSettingsManager Instance
        {
            // The first access runs the full assembly scan.
            get { return _instance ?? (_instance = new AppSettingsManager()); }
        }

        private T getSettings<T>()
        {
            // Matches on each category's Configuration rather than on the category, and returns
            // the first in discovery order, or the default of T when none matches.
            return _settings.Select(s => s.Configuration).OfType<T>().FirstOrDefault();
        }

        private object getSettings(Type t)
        {
            // Same lookup for a runtime type; null when no configuration is an instance of it.
            return _settings.Select(s => s.Configuration).FirstOrDefault(t.IsInstanceOfType);
        }

        public static IList<AppSettingsCategory> GetSettingsList()
        {
            // Returns a new sorted copy, so changing the list does not affect the registered
            // categories.
            return Instance._settings.OrderBy(s => s.GetCategoryName()).ToList();
        }

        internal static void DialogClosed()
        {
            // Raised with the manager as sender, only when at least one handler is subscribed.
            if (Instance._appSettingsDialogClosed != null)
            {
                Instance._appSettingsDialogClosed(Instance, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Use this method to save all application settings
        /// </summary>
        public static void SaveSettings()
        {
            // Does not create the instance; if nothing has used the manager yet, no category
            // exists to save.
            if (_instance != null)
            {
                _instance.save();
            }
        }

        private void save()
        {
            foreach (AppSettingsCategory a in _settings)
            {
                a.Save();
            }
        }
    }
}
