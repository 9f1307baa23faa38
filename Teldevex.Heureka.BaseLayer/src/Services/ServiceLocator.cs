/*
 * Holds the application's root service provider and an async-flow-local scope, and hands out the
 * ServiceManager from one of them. ConfigureRootProvider must run first. In desktop mode the
 * manager always comes from the root provider. Otherwise a scope must have been set with UseScope
 * in the current async flow; if none is set, GetServiceManager throws.
 */
using System;
using System.Threading;

using Microsoft.Extensions.DependencyInjection;

namespace Teldevex.Heureka.BaseLayer.Services
{
    /// <summary>
    /// Service access point.
    ///
    /// Desktop: reads the root provider. Resolves against that provider.
    /// Web: uses the active request scope. Resolution must happen within a Heureka scope.
    /// </summary>
    public static class ServiceLocator
    {
        private sealed class DelegateDisposable : IDisposable
        {
            private readonly Action _onDispose;

            public DelegateDisposable(Action onDispose)
            {
                _onDispose = onDispose;
            }

            public void Dispose()
            {
                _onDispose();
            }
        }


        private static IServiceProvider _rootProvider;
        private static bool _isDesktopMode = false;

        /// <summary>
        /// Tie into the scoped IServiceScope.
        /// </summary>
        private static readonly AsyncLocal<IServiceScope> _currentScope = new();

        public static void ConfigureRootProvider(IServiceProvider rootProvider, bool desktopMode = false)
        {
            _rootProvider = rootProvider;
            _isDesktopMode = desktopMode;
        }

        public static IServiceProvider Provider
        {
            get
            {
                return _rootProvider ??
                       throw new InvalidOperationException(
                           "ServiceLocator is not configured. Call ConfigureRootProvider() at startup.");
            }
        }

        public static bool IsConfigured => _rootProvider != null;

        /// <summary>
        /// Make an active scope for calling tasks.
        /// </summary>
        public static IDisposable UseScope(IServiceScope scope)
        {
            // Disposing the returned object sets the scope to null, not to whatever scope was
            // active before. After a nested UseScope is disposed, no scope remains.
            _currentScope.Value = scope;

            return new DelegateDisposable(() =>
            {
                _currentScope.Value = null;
            });
        }

        /// <summary>
        /// Retrieving the ServiceManager from service provider.
        /// </summary>
        public static ServiceManager GetServiceManager()
        {
            if (!IsConfigured || _rootProvider == null)
            {
                throw new InvalidOperationException(
                    "ServiceLocator is not configured.");
            }

            // Desktop mode ignores any scope set through UseScope.
            if (_isDesktopMode)
            {
                return _rootProvider.GetRequiredService<ServiceManager>();
            }

            if (_currentScope.Value != null)
            {
                return _currentScope.Value.ServiceProvider
                    .GetRequiredService<ServiceManager>();
            }

            throw new InvalidOperationException(
                "Could not retrieve ServiceManager. No Heureka service scope is active. " +
                "Use ServiceLocator.UseScope(...) before calling Heureka services.");
        }
    }
}
