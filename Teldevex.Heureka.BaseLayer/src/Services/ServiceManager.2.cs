/*
 * Keeps one service instance per key, chosen from the interfaces the service implements, and
 * creates services through their public parameterless constructors. They come in through
 * AddService, LoadServices, which scans an assembly for ServiceAttribute types, or lazily through
 * GetService. ActivateServices and DeactivateServices call each service in load order and record
 * the state, so services loaded later by GetService are activated to match. All changes run under
 * one static lock.
 */
using Teldevex.Heureka.BaseLayer.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Services
{
    public class ServiceManager
    {
        /// <summary>
        /// The constructor is private, so this field holds the instance callers share.
        /// </summary>
        public static ServiceManager Instance = new ServiceManager();

        readonly List<IService> _services;
        readonly Dictionary<Type, IService> _typeToService;
        bool _loaded;
        bool _activated;

        /// <summary>
        /// Static, so every ServiceManager instance shares it.
        /// </summary>
        static object _lock = new object();

        private ServiceManager()
        {
            _services = new List<IService>();
            _typeToService = new Dictionary<Type, IService>();
        }

        public void AddService(IService service)
        {
            lock (_lock)
            {
                loadService(service.GetType(), service);
            }
        }

        public bool IsServiceLoaded<T>()
                                    where T : IService
        {
            // Reads without the lock, and only by exact key, so a service registered under another
            // interface than T reports false.
            return _typeToService.ContainsKey(typeof(T));
        }

        public T GetService<T>()
                     where T : IService
        {
            IService service;
            lock (_lock)
            {
                if (!_typeToService.TryGetValue(typeof(T), out service))
                {
                    // On a miss, ServiceAttribute types from the calling assembly and the entry
                    // assembly are searched, and the first one assignable to T is loaded.
                    Assembly calling = Assembly.GetCallingAssembly();
                    // Service<T>.Get calls from the base layer, so the application (entry) assembly is searched too.
                    IEnumerable<Type> searchedTypes = TypeSearcher<ServiceAttribute>.GetTypes(calling).Keys.Concat(TypeSearcher<ServiceAttribute>.GetTypes(Assembly.GetEntryAssembly()).Keys);
                    IEnumerable<Type> serviceTypes = searchedTypes.Where(t => typeof(T).IsAssignableFrom(t));
                    Type serviceType = serviceTypes.FirstOrDefault();
                    if (serviceType != null)
                    {
                        loadService(serviceType, null);
                        // instantiateService always appends the new service, so the last list
                        // entry is the one just loaded.
                        service = _services[_services.Count - 1];
                        // A service loaded after ActivateServices is activated here so it matches
                        // the others.
                        if (_activated)
                        {
                            service.Activate();
                        }
                    }
                }

                if (service == null)
                {
                    throw new HeurekaModelErrorException("Service of type " + typeof(T).Name + " not loaded");
                }
            }
            return (T)service;
        }

        public void LoadServices()
        {
            // Called directly from here so the assembly found is the caller of LoadServices.
            Assembly calling = Assembly.GetCallingAssembly();
            LoadServices(calling);
        }

        public void LoadServices(Assembly assembly)
        {
            lock (_lock)
            {
                // Only the first call scans; later calls do nothing, even for another assembly,
                // until Reset clears the flag.
                if (!_loaded)
                {
                    IDictionary<Type, ServiceAttribute> types = TypeSearcher<ServiceAttribute>.GetTypes(assembly);
                    foreach (Type type in types.Keys)
                    {
                        loadService(type, null);
                    }
                    _loaded = true;
                }
            }
        }

        public void ActivateServices()
        {
            lock (_lock)
            {
                if (!_activated)
                {
                    // Services are activated in the order they were loaded.
                    foreach (IService service in _services)
                    {
                        service.Activate();
                    }
                    _activated = true;
                }
            }
        }

        public void DeactivateServices()
        {
            lock (_lock)
            {
                if (_activated)
                {
                    foreach (IService service in _services)
                    {
                        service.Deactivate();
                    }
                    _activated = false;
                }
            }
        }

        /// <summary>
        /// Drops every service and both flags without calling Deactivate on any of them.
        /// </summary>
        protected virtual void Reset()
        {
            lock (_lock)
            {
                _services.Clear();
                _typeToService.Clear();
                _loaded = false;
                _activated = false;
            }
        }

        /// <summary>
        /// Picks the registration key. An interface that itself extends IService wins; for example
        /// a class implementing ILog, where ILog extends IService, is keyed under ILog. A class
        /// implementing only IService is keyed under its own type, and a type implementing neither
        /// is not added.
        /// </summary>
        private void loadService(Type serviceType, IService serviceToAdd)
        {
            foreach (Type interfaceType in serviceType.GetInterfaces())
            {
                foreach (Type baseInterfaceType in interfaceType.GetInterfaces())
                {
                    if (baseInterfaceType == typeof(IService))
                    {
                        instantiateService(serviceType, interfaceType, serviceToAdd);
                        return;
                    }
                }
            }

            // Reached only when no interface derived from IService exists, so the concrete type
            // becomes the key.
            foreach (Type baseInterfaceType in serviceType.GetInterfaces())
            {
                if (baseInterfaceType == typeof(IService))
                {
                    instantiateService(serviceType, null, serviceToAdd);
                    return;
                }
            }
        }

        private void instantiateService(Type serviceType, Type interfaceType, IService serviceToAdd)
        {
            if (serviceToAdd == null)
            {
                // Only a public parameterless constructor is found, so services without one fail
                // to load here.
                ConstructorInfo ctor = serviceType.GetConstructor(Type.EmptyTypes);

                if (ctor == null)
                {
                    throw new HeurekaModelErrorException("The type " + serviceType.Name + " does not implement a default constructor, this is required for a service");
                }

                serviceToAdd = (IService)ctor.Invoke(null);
            }

            if (interfaceType == null)
            {
                interfaceType = serviceType;
            }

            IService prevService = null;

            if (_typeToService.TryGetValue(interfaceType, out prevService))
            {
                // A different instance under the same key is deactivated before it is replaced,
                // whether or not the manager is active.
                if (prevService != serviceToAdd)
                {
                    prevService.Deactivate();
                }
                // Re-adding the same instance removes and appends it, so it moves to the end of
                // the list and appears once. The new service is not activated here.
                _services.Remove(prevService);
            }
            _services.Add(serviceToAdd);
            _typeToService[interfaceType] = serviceToAdd;
        }
    }
}
