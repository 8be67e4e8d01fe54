/*
 * Keeps one service object per Type in a dictionary and implements IServiceProvider, so callers
 * look a service up by the type it was registered under.
 */
using System;
using System.Collections.Generic;

namespace Labyrinth
{
    public class AppServiceProvider : IServiceProvider
    {

        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type serviceType, object service)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // The object must be assignable to the key type, so casting GetService's result to
            // serviceType always succeeds.
            if (!serviceType.IsAssignableFrom(service.GetType()))
            {
                throw new ArgumentException("service does not match the specified serviceType");
            }

            // Dictionary.Add throws ArgumentException when the type is already registered; to
            // replace a service, call RemoveService first.
            services.Add(serviceType, service);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            // The indexer throws KeyNotFoundException for an unregistered type rather than
            // returning null.
            return services[serviceType];
        }

        public void RemoveService(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            // Removing a type that is not registered does nothing.
            services.Remove(serviceType);
        }
    }


}
