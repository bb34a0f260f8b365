using System;
using System.Collections.Generic;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// Provides functionality for creating dependency object containers.
    /// </summary>
    public interface IContainer : IDisposable, IEnumerable<ServiceRegistration>, IServiceContainer,
        IServiceRegistrar, IServiceResolver, IServiceInjector, IServiceProvider, IModuleLoader
    {
        /// <summary>
        /// <para>
        /// Creates a new child <see cref="IContainer" /> (<see cref="IScope" /> hierachical structures).
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// The new <see cref="IContainer" />.
        /// </para>
        /// </returns>
        IContainer CreateChild();
    }
}
