using System;
using System.Collections.Generic;

namespace GarnoNo.Framework
{
    /// <summary>
    /// Holds one service per registered type. RubyServiceLocator fills it; the framework looks the
    /// services up here. A later registration of the same type replaces the earlier one.
    /// </summary>
    public static class RubyServices
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void AddService<T>(T service)
        {
            services[typeof(T)] = service;
        }

        /// <summary>
        /// Returns the service registered under exactly T, or null when there is none.
        /// </summary>
        public static T GetService<T>()
        {
            object service;
            return services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }
    }
}
