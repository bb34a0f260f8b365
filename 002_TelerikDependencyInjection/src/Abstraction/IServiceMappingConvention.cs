using System;

namespace Telerik.DependencyInjection.Abstraction
{
    /// <summary>
    /// Provides a set of methods for mapping types based on a specific convention.
    /// </summary>
    public interface IServiceMappingConvention
    {
        /// <summary>
        /// Maps a type to a service using a pre-defined convention.
        /// </summary>
        /// <param name="type">The type to map.</param>
        /// <param name="mappingCatalog">The mapping catalog to add the service mapping.</param>
        void Map(Type type, IServiceMappingCatalog mappingCatalog);
    }
}
