using System;
using System.Collections.Generic;

namespace Telerik.DependencyInjection.Abstraction
{
    /// <summary>
    /// Represents an interface for managing service instances and retrieving them by type.
    /// </summary>
    public interface IServiceCatalog : IEnumerable<ServiceRegistration>
    {
        /// <summary>
        /// Adds an existing service instance to the provider.
        /// </summary>
        /// <param name="service">The service to add.</param>
        void Register(ServiceRegistration service);

        /// <summary>
        /// Removes a service instance from the provider.
        /// </summary>
        /// <param name="service">The service to remove.</param>
        void Remove(ServiceRegistration service);

        /// <summary>
        /// Returns a value indicating whether the provider contains the specified service.
        /// </summary>
        /// <param name="serviceType">The type of the service to find.</param>
        /// <returns>True if the service is exists in the catalog, false otherwise.</returns>
        bool Contains(Type serviceType);

        /// <summary>
        /// Returns a value indicating whether the provider contains the specified service.
        /// </summary>
        /// <param name="serviceType">The type of the service to find.</param>
        /// <param name="name">The name of the service to find.</param>
        /// <returns>True if the service is exists in the catalog, false otherwise.</returns>
        bool Contains(Type serviceType, string name);

        /// <summary>
        /// Find the registration for the specified service.
        /// </summary>
        /// <param name="serviceType">The type of the service to find.</param>
        /// <returns>A instance of the <see cref="ServiceRegistration"/> that represents the service registration.</returns>
        ServiceRegistration Find(Type serviceType);

        /// <summary>
        /// Find the registration for the specified service.
        /// </summary>
        /// <param name="serviceType">The type of the service to find.</param>
        /// <param name="name">The name of the service to find.</param>
        /// <returns>A instance of the <see cref="ServiceRegistration"/> that represents the service registration.</returns>
        ServiceRegistration Find(Type serviceType, string name);

        /// <summary>
        /// Returns all available service registrations for the specified service.
        /// </summary>
        /// <param name="serviceType">The type of the service to find.</param>
        /// <returns>An enumumeration of services.</returns>
        IEnumerable<ServiceRegistration> FindAll(Type serviceType);

        /// <summary>
        /// Releases the resources held by the catalog.
        /// </summary>
        void Dispose();
    }
}
