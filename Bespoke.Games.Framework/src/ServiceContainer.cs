/*
 * A plain service provider keyed by type, given to SceneManager's own ContentManager so that it
 * finds the graphics device service without a Game.
 */
using System;
using System.Collections.Generic;
using Bespoke.Common;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Holds services keyed by type.
    /// </summary>
    public class ServiceContainer : IServiceProvider
    {
        private Dictionary<Type, object> mServices;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceContainer"/> class.
        /// </summary>
        public ServiceContainer()
        {
            mServices = new Dictionary<Type, object>();
        }

        /// <summary>
        /// Adds a service under the type T. Adding a second service of the same type throws.
        /// </summary>
        public void AddService<T>(T service)
        {
            Assert.ParamIsNotNull("service", service);

            mServices.Add(typeof(T), service);
        }

        /// <summary>
        /// Gets the service of the given type, or null when there is none.
        /// </summary>
        public object GetService(Type serviceType)
        {
            Assert.ParamIsNotNull("serviceType", serviceType);

            object service;
            return mServices.TryGetValue(serviceType, out service) ? service : null;
        }
    }
}
