using System;
using System.Collections.Generic;
using Telerik.DependencyInjection.Syntax;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// Provides functionality for retrieving services.
    /// </summary>
    public interface IServiceResolver : IFluentSyntax
    {
        /// <summary>
        /// <para>
        /// Gets a service instance.
        /// </para>
        /// </summary>
        /// <param name="serviceType">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </param>
        /// <param name="name">
        /// <para>
        /// The name of the service.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// A service instance.
        /// </para>
        /// </returns>
        object Resolve(Type serviceType, string name);

        /// <summary>
        /// <para>
        /// Gets a service instance.
        /// </para>
        /// </summary>
        /// <param name="serviceType">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// A service instance.
        /// </para>
        /// </returns>
        object Resolve(Type serviceType);

        /// <summary>
        /// <para>
        /// Gets a service instance.
        /// </para>
        /// </summary>
        /// <typeparam name="TService">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </typeparam>
        /// <param name="name">
        /// <para>
        /// The name of the service.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// An instance of type <typeparamref name="TService" />.
        /// </para>
        /// </returns>
        TService Resolve<TService>(string name);

        /// <summary>
        /// <para>
        /// Gets a service instance.
        /// </para>
        /// </summary>
        /// <typeparam name="TService">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </typeparam>
        /// <returns>
        /// <para>
        /// An instance of type <typeparamref name="TService" />.
        /// </para>
        /// </returns>
        TService Resolve<TService>();

        /// <summary>
        /// <para>
        /// Gets all services instance.
        /// </para>
        /// </summary>
        /// <param name="serviceType">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// A <see cref="IEnumerable{T}" /> of type <see cref="Object" />.
        /// </para>
        /// </returns>
        IEnumerable<object> ResolveAll(Type serviceType);

        /// <summary>
        /// <para>
        /// Gets all services instance.
        /// </para>
        /// </summary>
        /// <typeparam name="TService">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </typeparam>
        /// <returns>
        /// <para>
        /// A <see cref="IEnumerable{T}" /> of type <typeparamref name="TService" />
        /// </para>
        /// </returns>
        IEnumerable<TService> ResolveAll<TService>();

        /// <summary>
        /// <para>
        /// Determines whether a service with the specified name can resolve.
        /// </para>
        /// </summary>
        /// <param name="serviceType">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </param>
        /// <param name="name">
        /// <para>
        /// The name of the service.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// <c>true</c> if service with the specified can resolve; otherwise, <c>false</c>.
        /// </para>
        /// </returns>
        bool CanResolve(Type serviceType, string name);

        /// <summary>
        /// <para>
        /// Determines whether a service with the specified type can resolve.
        /// </para>
        /// </summary>
        /// <param name="serviceType">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// <c>true</c> if service with the specified type can resolve; otherwise, <c>false</c>.
        /// </para>
        /// </returns>
        bool CanResolve(Type serviceType);

        /// <summary>
        /// <para>
        /// Determines whether a service with the specified type can resolve.
        /// </para>
        /// </summary>
        /// <typeparam name="TService">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </typeparam>
        /// <param name="name">
        /// <para>
        /// The name of the service.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// <c>true</c> if service with the specified type can resolve; otherwise, <c>false</c>.
        /// </para>
        /// </returns>
        bool CanResolve<TService>(string name);

        /// <summary>
        /// <para>
        /// Determines whether a service with the specified type can resolve.
        /// </para>
        /// </summary>
        /// <typeparam name="TService">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </typeparam>
        /// <returns>
        /// <para>
        /// <c>true</c> if service with the specified type can resolve; otherwise, <c>false</c>.
        /// </para>
        /// </returns>
        bool CanResolve<TService>();
    }
}
