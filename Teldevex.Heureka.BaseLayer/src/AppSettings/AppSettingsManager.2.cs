/*
 * Finds, creates and holds one instance of each settings category class in the loaded assemblies,
 * and gives the rest of the program access to them. The single manager is made on first use of any
 * static member except SaveSettings. Its constructor scans only the assemblies already loaded at
 * that moment. Settings<T>() and Settings(Type) find a category by the object it exposes through
 * Configuration. GetSettingsList feeds the dialog, and the dialog calls SaveSettings and
 * DialogClosed when the user confirms or closes it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.AppSettings
{
	public class AppSettingsManager
	{
		private static AppSettingsManager _instance;

		private readonly IList<AppSettingsCategory> _settings;

		private AppSettingsManager()
		{
			_settings = new List<AppSettingsCategory>();
			foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
			{
				loadAppSettingsFromAssembly(ass);
			}
		}

		private void loadAppSettingsFromAssembly(Assembly ass)
		{
			if (ass.FullName.Contains("DotSpatial")) //no need to go there; only pollutes, doesnt do anything useful
				return;
			Type parent = typeof(AppSettingsCategory);
			// If some types of an assembly fail to load, the categories among its loadable types are still added.
			try
			{
				foreach (Type t in getLoadableTypes(ass).Where(parent.IsAssignableFrom))
				{
					ConstructorInfo ci = t.GetConstructor(Type.EmptyTypes);
					// GetConstructor(Type.EmptyTypes) finds only public parameterless
					// constructors, so classes with protected constructors, such as
					// AppSettingsCategorySimple, are skipped.
					if (ci == null)
					{
						continue;
					}

					// Each category's own constructor runs here, so this is when
					// AppSettingsCategorySimple subclasses load their values from their store.
					AppSettingsCategory category = ci.Invoke(new object[] { }) as AppSettingsCategory;
					if (category != null)
					{
						_settings.Add(category);
					}
				}
			}
			catch (ReflectionTypeLoadException) { }
		}

		private static IEnumerable<Type> getLoadableTypes(Assembly ass)
		{
			try
			{
				return ass.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				// Types that failed to load appear as null in ex.Types and are dropped.
				return ex.Types.Where(t => t != null);
			}
		}

		#region events

		internal event EventHandler<EventArgs> _appSettingsDialogClosed;

		public static event EventHandler<EventArgs> AppSettingsDialogClosed
		{
			add
			{
				// Reading Instance here creates the manager, so subscribing starts the assembly
				// scan.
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

		#endregion

		/// <summary>
		/// Returns the first category in scan order whose Configuration is a T, or default(T),
		/// which is null for classes, when none matches.
		/// </summary>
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
			get { return _instance ?? (_instance = new AppSettingsManager()); }
		}

		#region private methods

		private T getSettings<T>()
		{
			return _settings.Select(s => s.Configuration).OfType<T>().FirstOrDefault();
		}

		private object getSettings(Type t)
		{
			// IsInstanceOfType also matches base classes and interfaces of the configuration
			// object.
			return _settings.Select(s => s.Configuration).FirstOrDefault(t.IsInstanceOfType);
		}

		#endregion

		#region internal methods

		public static IList<AppSettingsCategory> GetSettingsList()
		{
			// Returns a new list sorted by category name, so callers may reorder it without
			// changing the manager's own order.
			return Instance._settings.OrderBy(s => s.GetCategoryName()).ToList();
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
			// No instance means no category was ever created, so there is nothing to save.
			if (_instance != null)
			{
				_instance.save();
			}
		}

		private void save()
		{
			foreach (var settingsCategory in _settings)
			{
				// Each category saves regardless of validity; the dialog checks validity before it
				// calls this.
				settingsCategory.Save();
			}
		}
		#endregion
	}
}
