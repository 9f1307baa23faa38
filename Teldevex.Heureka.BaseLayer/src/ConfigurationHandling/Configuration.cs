using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling {
	public class Configuration {
		private static bool _isInitialized = false;
		private static string _customPath = null;
		private static readonly object _pathLock = new();
		private static Dictionary<string, ConfigurationStore> _stores = new Dictionary<string, ConfigurationStore>();
		private static readonly Lazy<Configuration> _lazyInstance = new(() => new Configuration(_customPath));
		// Singleton instance
		public static Configuration Instance {
			get {
				return _lazyInstance.Value;
			}
		}

		protected Configuration(string customPath) {
			_customPath = customPath;
			_stores = new Dictionary<string, ConfigurationStore>();
		}

		internal string CustomPath {
			get {
				return _customPath;
			}
		}

		public static void SetCustomPath(string customPath) {
			lock (_pathLock) {
				if (_isInitialized) {
					// Already initialized, no need to set path again
					return;
				}
				if (_lazyInstance.IsValueCreated) {
					// If the Lazy instance is already created, it indicates a potential misuse
					throw new InvalidOperationException("Configuration instance has already been initialized. Cannot set a different path post-creation.");
				}
				_customPath = customPath;
				_isInitialized = true; // Mark as initialized
			}
		}

		#region Event handling
		private event EventHandler _onConfigurationChangedHandler;
		public event EventHandler OnConfigurationChangedHandler {
			add {
				_onConfigurationChangedHandler += value;
			}
			remove {
				_onConfigurationChangedHandler -= value;
			}
		}

		/// <summary>
		/// The event broadcast that a value has been modified
		/// </summary>
		protected internal void OnConfigurationChanged() {
			if (_onConfigurationChangedHandler != null) {
				_onConfigurationChangedHandler(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Public methods and properties
		/// <summary>
		/// Returns a specific configuration store, a store is stored under the given name. 
		/// If no store with that name exists one is created.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public ConfigurationStore GetStore(string name) {
			if (!_stores.ContainsKey(name)) {
				_stores.Add(name, new ConfigurationStore(name, this));
			}
			return _stores[name];
		}

		/// <summary>
		/// A quick way of checking if any keys have been changed.
		/// </summary>
		/// <returns></returns>
		public bool IsChanged() {
			foreach (var cfgStore in _stores.Values) {
				if (cfgStore.Changed()) {
					return true;
				}
			}
			// No store changed
			return false;
		}

		/// <summary>
		/// Check all stores for changed values and saves them to file.
		/// </summary>
		public void Save() {
			foreach (var cfgStore in _stores.Values) {
				if (cfgStore.Changed()) {
					cfgStore.Save();
				}
			}
		}
		#endregion
	}
}
