/*
 * Keeps a process-wide map from type to a lazily created instance. Register stores a factory or a
 * given object. Resolve creates the instance on first use and returns that same instance
 * afterward.
 */
using System;
using System.Collections.Generic;

namespace WelriZo.Core
{
    public static class ServiceContainer
    {
        static readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(T service)
        {
            // Registering the same type again replaces the earlier entry.
            _services[typeof(T)] = new Lazy<object>(() => service);
        }

        public static void Register<T>() where T : new()
        {
            _services[typeof(T)] = new Lazy<object>(() => new T());
        }

        public static T Resolve<T>()
        {
            Lazy<object> service;
            if (_services.TryGetValue(typeof(T), out service))
                return (T)service.Value;
            // An unregistered type throws instead of returning default.
            throw new KeyNotFoundException("Service not registered: " + typeof(T).Name);
        }
    }
}
