using System;
using System.Collections.Generic;
using System.Linq;

using Teldevex.Heureka.BaseLayer.Reflection;

namespace Teldevex.Heureka.BaseLayer.Services
{
    public class ServiceManager : IDisposable
    {
        #region Fields

        private readonly List<IService> _services;
        private readonly Dictionary<Type, IService> _typeToService;
        static object _lock = new object();

        private bool _loaded;
        private bool _activated;
        private bool _disposed;

        #endregion

        /// <summary>
        /// The manager that ServiceLocator hands out, for the callers written before it.
        /// </summary>
        public static ServiceManager Instance => ServiceLocator.GetServiceManager();

        #region Constructors

        public ServiceManager()
        {
            _services = new List<IService>();
            _typeToService = new Dictionary<Type, IService>();
        }

        #endregion

        #region Methods

        #region IServiceManager implementation


        /// <summary>
        /// Adds this service implementation to the service manager. 
        /// It is only possible to have one service implementation of each service type.
        /// If you try to add a service where the service type already exists, the existing service will be deactivated (Deactivate()) and a new one overrides it.
        /// </summary>
        /// <param name="service">The service to add.</param>
        public void AddService(IService service)
        {
            lock (_lock)
            {
                loadService(service.GetType(), service);
            }
        }


        /// <summary>
        /// Checks whether a certain service type has been loaded already.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        /// <returns>True if a service of that type has been loaded.</returns>
        public bool IsServiceLoaded<T>() where T : IService
        {
            return _typeToService.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Returns a service given the service interface type.
        /// If no service is available of the given type a HeurekaModelErrorException will be thrown.
        /// </summary>
        /// <typeparam name="T">The service interface type.</typeparam>
        /// <returns>the implementing type of the service interface.</returns>
        public T GetService<T>() where T : IService
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(ServiceManager));

            IService service;

            lock (_lock)
            {
                if (!_typeToService.TryGetValue(typeof(T), out service))
                {
                    // Service<T>.Get calls from this assembly, so the application (entry) assembly is searched too.
                    foreach (Type t in TypeSearcher<ServiceAttribute>.GetTypes(System.Reflection.Assembly.GetCallingAssembly()).Keys.Concat(TypeSearcher<ServiceAttribute>.GetTypes(System.Reflection.Assembly.GetEntryAssembly()).Keys).Where(t => typeof(T).IsAssignableFrom(t)))
                    {
                        loadService(t, null);
                        service = _services[_services.Count - 1];
                        if (_activated)
                            service.Activate();
                        break;
                    }
                }

                if (service == null)
                {
                    throw new HeurekaModelErrorException(String.Format("Service of type {0} not loaded", typeof(T).Name));
                }
            }

            return (T)service;
        }

        /// <summary>
        /// Loads all services in the given assembly, or in the assembly of the caller. The IService implementations must 
        /// have the ServiceAttribute and must implement IService or an interface implementing IService.
        /// </summary>
        public void LoadServices(System.Reflection.Assembly assembly = null)
        {
            assembly = assembly ?? System.Reflection.Assembly.GetCallingAssembly();

            lock (_lock)
            {
                if (_loaded)
                    return;

                foreach (Type type in TypeSearcher<ServiceAttribute>.GetTypes(assembly).Keys)
                {
                    loadService(type, null);
                }

                _loaded = true;
            }
        }

        /// <summary>
        /// This will call Activate() for all loaded services.
        /// </summary>
        public void ActivateServices()
        {
            lock (_lock)
            {
                if (_activated)
                    return;

                foreach (IService service in _services)
                {
                    service.Activate();
                }

                _activated = true;
            }
        }

        /// <summary>
        /// This will call Deactivate on all loaded services.
        /// </summary>
        public void DeactivateServices()
        {
            lock (_lock)
            {
                if (!_activated)
                    return;

                foreach (IService service in _services)
                {
                    service.Deactivate();
                }

                _activated = false;
            }
        }

        /// <summary>
        /// Reset the ServiceManager by removing all loaded services.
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
        #endregion

        #region private

        private void loadService(Type serviceType, IService serviceToAdd)
        {
            foreach (Type baseInterface in serviceType.GetInterfaces())
            {
                foreach (Type interfaceInterface in baseInterface.GetInterfaces())
                {
                    if (interfaceInterface == typeof(IService))
                    {
                        instantiateService(serviceType, baseInterface, serviceToAdd);
                        return;
                    }
                }
            }

            foreach (Type baseInterface in serviceType.GetInterfaces())
            {
                if (baseInterface == typeof(IService))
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
                var ci = serviceType.GetConstructor(new Type[] { });

                if (ci == null)
                    throw new HeurekaModelErrorException("The type " + serviceType.Name + " does not implement a default constructor, this is required for a service");

                serviceToAdd = (IService)ci.Invoke(new object[] { });
            }

            if (interfaceType == null)
                interfaceType = serviceType;

            IService existingService;
            if (_typeToService.TryGetValue(interfaceType, out existingService))
            {
                if (!Object.ReferenceEquals(existingService, serviceToAdd))
                {
                    existingService.Deactivate();
                }
                _services.Remove(existingService);
            }

            _services.Add(serviceToAdd);
            _typeToService[interfaceType] = serviceToAdd;
        }

        #endregion

        /// <summary>
        /// Disposes of the ServiceManager by deactivating and removing all loaded services.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            DeactivateServices();
            _services.Clear();
            _typeToService.Clear();

            _disposed = true;
        }
        #endregion
    }
}
