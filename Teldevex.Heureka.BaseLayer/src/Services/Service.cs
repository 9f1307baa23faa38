/*
 * Gives typed access to services through the current ServiceManager, plus a base class that
 * services can derive from. The base class gives each service a configuration store and a default
 * directory, both keyed by the service's Name. The store is created only on first use and saved
 * when the service is deactivated.
 */
using System;
using System.Collections.Concurrent;
using Teldevex.Heureka.BaseLayer.AppSettings;


namespace Teldevex.Heureka.BaseLayer.Services
{
    public static class Service<T> where T : IService
    {
        public static T Get()
        {
            return ServiceLocator.GetServiceManager().GetService<T>();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        
    }


    public abstract class ServiceBase : IService
    {
        private ConfigurationHandling.ConfigurationStore _store;

        protected ConfigurationHandling.ConfigurationStore Store
        {
            get
            {
                // The store is fetched on first access and then reused.
                return _store ?? (_store = ConfigurationHandling.Configuration.Instance.GetStore(Name));
            }
        }

        public virtual void Activate()
        {
            
        }

        public virtual void Deactivate()
        {
            // A store that was never accessed is never created, so nothing is saved.
            if (_store != null)
                _store.Save();
        }

        public virtual bool HasDefaultPath()
        {
            return false;
        }

        public string DefaultPath
        {
            get 
            {
                return AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory(Name);
            }
        }

        public virtual string Name
        {
            get
            {
                // Defaults to the runtime type's simple name, so subclasses get their own store
                // and directory unless they override it.
                return GetType().Name;
            }
        }
    }
}
