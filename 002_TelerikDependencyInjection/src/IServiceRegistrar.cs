using System;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Syntax;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// <para>
    /// Manages information, wrapped by <see cref="ServiceRegistration" />.
    /// </para>
    /// </summary>
    public interface IServiceRegistrar : IFluentSyntax
    {
        /// <summary>
        /// <para>
        /// Registers the services by scanning the assemblies of the current 
        /// <see cref="AppDomain.CurrentDomain" />.
        /// </para>
        /// </summary>
        /// <param name="scannerCallback">
        /// <para>
        /// The <see cref="Action{T}" /> delegate with <see cref="TypeScannerBuilder" /> signature.
        /// </para>
        /// </param>
        void RegisterAll(Action<TypeScannerBuilder> scannerCallback);

        /// <summary>
        /// <para>
        /// Registers the services by scanning the assemblies of the current 
        /// <see cref="AppDomain.CurrentDomain" />.
        /// </para>
        /// </summary>
        /// <typeparam name="TScanner">
        /// <para>
        /// The type of the <see cref="ITypeScanner" />.
        /// </para>
        /// </typeparam>
        /// <param name="scannerCallback">
        /// <para>
        /// The <see cref="Action{T}" /> delegate with <see cref="TypeScannerBuilder" /> signature.
        /// </para>
        /// </param>
        void RegisterAll<TScanner>(Action<TypeScannerBuilder> scannerCallback) where TScanner : ITypeScanner;

        /// <summary>
        /// <para>
        /// Registers a service with a factory method.
        /// </para>
        /// </summary>
        /// <typeparam name="TService">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </typeparam>
        /// <param name="factory">
        /// <para>
        /// The <see cref="Func{T,TResult}" /> delegate with <see cref="IServiceResolver" /> signature.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The <see cref="DelegateBasedServiceRegistrationBuilder" />.
        /// </para>
        /// </returns>
        DelegateBasedServiceRegistrationBuilder<TService> Register<TService>(Func<IServiceResolver, TService> factory);

        /// <summary>
        /// <para>
        /// Registers a service with an implementation type.
        /// </para>
        /// </summary>
        /// <typeparam name="TService">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </typeparam>
        /// <typeparam name="TImplementation">
        /// <para>
        /// The type of the implementation.
        /// </para>
        /// </typeparam>
        /// <returns>
        /// <para>
        /// The <see cref="ReflectionServiceRegistrationBuilder" />.
        /// </para>
        /// </returns>
        ReflectionServiceRegistrationBuilder Register<TService, TImplementation>() where TImplementation : TService;

        /// <summary>
        /// <para>
        /// Registers a service with an implementation type.
        /// </para>
        /// </summary>
        /// <param name="serviceType">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </param>
        /// <param name="implementationType">
        /// <para>
        /// The type of the implementation.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The <see cref="ReflectionServiceRegistrationBuilder" />.
        /// </para>
        /// </returns>
        ReflectionServiceRegistrationBuilder Register(Type serviceType, Type implementationType);

        /// <summary>
        /// <para>
        /// Registers a service based on the <see cref="Service" /> attribute 
        /// with an implementation type.
        /// </para>
        /// </summary>
        /// <typeparam name="TImplementation">
        /// <para>
        /// The type of the implementation.
        /// </para>
        /// </typeparam>
        /// <returns>
        /// <para>
        /// The <see cref="ReflectionServiceRegistrationBuilder" />.
        /// </para>
        /// </returns>
        ReflectionServiceRegistrationBuilder Register<TImplementation>();

        /// <summary>
        /// <para>
        /// Registers a service based on the <see cref="Service" /> attribute 
        /// with an implementation type.
        /// </para>
        /// </summary>
        /// <param name="implementationType">
        /// <para>
        /// The type of the implementation.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The <see cref="ReflectionServiceRegistrationBuilder" />.
        /// </para>
        /// </returns>
        ReflectionServiceRegistrationBuilder Register(Type implementationType);

        /// <summary>
        /// <para>
        /// Registers a service with a prefabricated (external) instance.
        /// </para>
        /// </summary>
        /// <typeparam name="TService">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </typeparam>
        /// <param name="instance">
        /// <para>
        /// The prefabricated (external) instance.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The <see cref="ExternallyCreatedServiceRegistrationBuilder" />.
        /// </para>
        /// </returns>
        ExternallyCreatedServiceRegistrationBuilder Register<TService>(TService instance);

        /// <summary>
        /// <para>
        /// Registers a service with a prefabricated (external) instance.
        /// </para>
        /// </summary>
        /// <param name="serviceType">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </param>
        /// <param name="instance">
        /// <para>
        /// The prefabricated (external) instance.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The <see cref="ExternallyCreatedServiceRegistrationBuilder" />.
        /// </para>
        /// </returns>
        ExternallyCreatedServiceRegistrationBuilder Register(Type serviceType, object instance);

        /// <summary>
        /// <para>
        /// Determines whether a service with the specified name is registered.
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
        /// <c>true</c> if service with the specified name is registered; otherwise, <c>false</c>.
        /// </para>
        /// </returns>
        bool IsRegistered(Type serviceType, string name);

        /// <summary>
        /// <para>
        /// Determines whether a service with the specified type is registered.
        /// </para>
        /// </summary>
        /// <param name="serviceType">
        /// <para>
        /// The type of the service.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// <c>true</c> if service with the specified type is registered; otherwise, <c>false</c>.
        /// </para>
        /// </returns>
        bool IsRegistered(Type serviceType);

        /// <summary>
        /// <para>
        /// Determines whether a service with the specified type is registered.
        /// </para>
        /// </summary>
        /// <param name="name">The name of the service.</param>
        /// <returns>
        /// <para>
        /// <c>true</c> if service with the specified type is registered; otherwise, <c>false</c>.
        /// </para>
        /// </returns>
        bool IsRegistered<TService>(string name);

        /// <summary>
        /// <para>
        /// Determines whether a service with the specified type is registered.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// <c>true</c> if service with the specified type is registered; otherwise, <c>false</c>.
        /// </para>
        /// </returns>
        bool IsRegistered<TService>();
    }
}
