using System;
using System.Collections.Generic;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection.Abstraction
{
    /// <summary>
    /// Provides a set of methods for scanning and registering assemblies.
    /// </summary>
    public interface ITypeScanner : IScanner
    {
        /// <summary>
        /// Gets the target IoC container.
        /// </summary>
        IServiceContainer Container { get; }

        /// <summary>
        /// Gets the list of mapping conventions to apply.
        /// </summary>
        IList<IServiceMappingConvention> MappingConventions { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to append the default mapping conventions.
        /// </summary>
        bool AppendDefaultMappingConventions { get; set; }

        /// <summary>
        /// Initializes the scanning on the assemblies usinge the specified filters.
        /// </summary>
        /// <param name="mapping">The mapping to apply after the scan completes.</param>
        void Scan(Action<Mapping> mapping);
    }
}
