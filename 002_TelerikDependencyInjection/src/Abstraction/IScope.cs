using System;

namespace Telerik.DependencyInjection.Abstraction
{
    /// <summary>
    /// Provides a set of methods for instantiating services based on a specified scope.
    /// </summary>
    public interface IScope : IDisposable
    {
        /// <summary>
        /// Gets or sets the factory method to invoke when payload is not provided.
        /// </summary>
        Func<IServiceResolver, object> Factory { get; set; }

        /// <summary>
        /// Gets or sets the post-create callback.
        /// </summary>
        Action<IContainer, object> CreateCallback { get; set; }

        /// <summary>
        /// Gets or sets the post-activation callback.
        /// </summary>
        Action<IContainer, object> ActivateCallback { get; set; }

        /// <summary>
        /// Returns a service instance for the specified IoC container.
        /// </summary>
        /// <param name="container">The container to use when creating the service instance.</param>
        /// <returns>An instance of the scoped service.</returns>
        object GetInstance(IContainer container);
    }
}
