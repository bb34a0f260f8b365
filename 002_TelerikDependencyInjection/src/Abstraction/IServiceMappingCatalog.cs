using System;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection.Abstraction
{
    /// <summary>
    /// Represents an interface for managing service mappings.
    /// </summary>
    public interface IServiceMappingCatalog
    {
        /// <summary>
        /// Adds a new mapping meta-data.
        /// </summary>
        /// <param name="serviceType">The type of the service.</param>
        /// <param name="implementationType">The type of the service implementation.</param>
        /// <param name="isDefault">Indicates whether the service should use this mapping as default.</param>
        void Add(Type serviceType, Type implementationType, bool isDefault);

        /// <summary>
        /// Invokes the specified mapping action with the current mapping catalog.
        /// </summary>
        void Register(IServiceContainer container, Action<Mapping> mappingAction);
    }
}
