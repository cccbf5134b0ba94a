/*
 * Static service locator: TryResolve asks the Handler dispatcher first, then falls back to a
 * per-type dictionary filled by RegisterLocalService.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public static class McpBridge
    {
        private static readonly Dictionary<Type, object> _localServices = new Dictionary<Type, object>();

        public static IMcpServiceDispatcher Handler { get; set; }

        public static bool TryResolve<T>(out T service) where T : class
        {
            service = null;

            // A null Handler counts as a miss rather than an error.
            if (Handler?.TryResolve(out service) ?? false)
            {
                return true;
            }

            // Lookup uses typeof(T), so a service registered as one type is found only through
            // that same type argument.
            if (_localServices.TryGetValue(typeof(T), out var localService))
            {
                service = localService as T;
                return service != null;
            }

            return false;
        }

        public static void RegisterLocalService<T>(T service) where T : class
        {
            if (service != null)
            {
                // A null service is ignored, and registering the same T again replaces the earlier
                // one.
                _localServices[typeof(T)] = service;
            }
        }
    }
}
