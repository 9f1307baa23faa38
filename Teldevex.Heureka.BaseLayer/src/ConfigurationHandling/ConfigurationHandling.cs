/*
 * Holds application-wide settings as one shared Configuration created lazily on first read of
 * Instance, with an optional custom path fixed beforehand through SetCustomPath. Settings are
 * grouped into named ConfigurationStore objects kept in a static dictionary; AddStore registers
 * one under a settings category type's name with its own path, and GetStore creates one on demand.
 * IsChanged and Save walk every registered store, and subscribers to OnConfigurationChangedHandler
 * are notified when OnConfigurationChanged is called. SetCustomPath must run before the first
 * Instance access, and the instance must exist before stores are added.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public class ConfigurationChangedEventArgs : EventArgs
    {
        public ConfigurationChangedEventArgs(string key, object value)
        {
            Key = key;
            Value = value;
        }
        public string Key { get; private set; }

        public object Value { get; private set; }
    }


    /// <summary>
    /// Hantering av inställningar. Möjlighet till användarinställning saknas. Endast programinställning.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Set only by a successful SetCustomPath; once true, every later SetCustomPath call
        /// returns without effect.
        /// </summary>
        private static bool _isInitialized = false;
        private static string _customPath = null;
        private static readonly object PathLock = new object();

        internal string CustomPath
        {
            get { return _customPath; }
        }

        public static Configuration Instance
        {
            // The first read runs the factory with whatever _customPath holds at that moment (null
            // if SetCustomPath was never called); Lazy<T> with a factory alone creates a single
            // instance even under concurrent first reads.
            get
            {
                
                // Now that the path is set (either by the user or a default), create the instance
                return _lazyInstance.Value;
            }
        }

        /// <summary>
        /// Sets the custom file path for configurations. Can only be called before the first access to the Instance.
        /// </summary>
        /// <param name="customPath">The custom file path.</param>
        public static void SetCustomPath(string customPath)
        {
            lock (PathLock)
            {
                // This check comes before the IsValueCreated test, so a repeat call after a
                // successful one returns quietly instead of throwing.
                if (_isInitialized)
                {
                    return;
                }

                // Reached only when Instance was read before any SetCustomPath call, because the
                // instance already holds the path it was built with.
                if (_lazyInstance.IsValueCreated)
                {
                    throw new InvalidOperationException("Configuration instance has already been initialized. Cannot set a different path post-creation.");
                }
                _customPath = customPath;
                _isInitialized = true;
            }
        }


        /// <summary>
        /// Both assignments hit static fields, so building the instance replaces the shared store
        /// dictionary and discards any store registered through AddStore before that point.
        /// </summary>
        protected Configuration(string customPath)
        {
            _customPath = customPath;
            _stores = new Dictionary<string, ConfigurationStore>();
        }

        /// <summary>
        /// Adds a store for the settings category with its own path.
        /// </summary>
        /// <param name="path"></param>
        public static void AddStore<T>(string path, Configuration config) where T:AppSettingsCategorySimple
        {
            // Keyed by the simple type name, so two category types with the same name in different
            // namespaces share one entry. On a duplicate, the first store and its path are kept
            // and the new path is ignored.
            var name = typeof(T).Name;
            if (!_stores.ContainsKey(name))
                _stores.Add(name, new ConfigurationStore(name, config, path));
        }


        /// <summary>
        /// Creates a store without an explicit path, bound to this instance, only when the name is
        /// unknown; a name registered earlier by AddStore keeps its own path.
        /// </summary>
        public ConfigurationStore GetStore(string name)
        {
            if (!Configuration._stores.ContainsKey(name))
            {
                Configuration._stores.Add(name, new ConfigurationStore(name, this));
            }
            return Configuration._stores[name];
        }

        public bool IsChanged()
        {
            // Stops at the first changed store; it returns false when no stores exist.
            foreach (ConfigurationStore s in _stores.Values)
            {
                if (s.Changed()) return true;
            }

            return false;
        }

        public void Save()
        {
            // Stores that report no change are not written.
            foreach (ConfigurationStore s in _stores.Values)
            {
                if (s.Changed()) s.Save();
            }
        }

        private event EventHandler _onConfigurationChangedHandler;
        private static readonly Lazy<Configuration> _lazyInstance =
            new Lazy<Configuration>(() => new Configuration(_customPath));


        /// <summary>
        /// Static and shared by all callers; the instance methods read this same dictionary.
        /// </summary>
        private static Dictionary<string, ConfigurationStore> _stores = new Dictionary<string, ConfigurationStore>();

        /// <summary>
        /// The explicit accessors forward to the private delegate so only this class can raise the
        /// event.
        /// </summary>
        public event EventHandler OnConfigurationChangedHandler
        {
            add
            {
                _onConfigurationChangedHandler += value;
            }
            remove
            {
                _onConfigurationChangedHandler -= value;
            }
        }

        protected internal void OnConfigurationChanged()
        {
            // The null check skips raising when nothing is subscribed; the event carries no key or
            // value.
            if (_onConfigurationChangedHandler != null)
            {
                _onConfigurationChangedHandler(this, EventArgs.Empty);
            }
        }
    }
			
}
