/*
 * Base for services whose settings live in a configuration store keyed by Name; the store is
 * fetched on first use and saved on deactivation.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.BaseLayer.Services
{
    public abstract class ServiceBase : IService
    {
        private ConfigurationStore _store;

        protected ConfigurationStore Store => _store ?? (_store = Configuration.Instance.GetStore(Name));

        public virtual void Activate() { }

        /// <summary>
        /// Saves only if Store was read at least once.
        /// </summary>
        public virtual void Deactivate()
        {
            if (_store != null)
                _store.Save();
        }

        public virtual bool HasDefaultPath() => false;

        public string DefaultPath => AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory(Name);

        /// <summary>
        /// Overriding this changes both the store key and DefaultPath.
        /// </summary>
        public virtual string Name => GetType().Name;
    }
}
