using System;
using System.Collections.Generic;
using Telerik.DependencyInjection.Syntax;
using Telerik.DynamicProxy.Abstraction;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// <para>
    /// Manages information for one or more services.
    /// </para>
    /// </summary>
    public interface IServiceContainer : IServiceRegistrar, IServiceResolver
    {
        /// <summary>
        /// <para>
        /// Gets the setting of the current instance.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// The <see cref="ContainerSettingBuilder" />.
        /// </para>
        /// </returns>
        ContainerSettingBuilder Setting { get; }

        /// <summary>
        /// <para>
        /// Gets the interceptors of the current instance.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// The <see cref="ICollection{T}" /> of type <see cref="IInterceptor" />.
        /// </para>
        /// </returns>
        ICollection<IInterceptor> Interceptors { get; }

        /// <summary>
        /// <para>
        /// Adds interceptor function to the startup chain.
        /// </para>
        /// </summary>
        /// <typeparam name="TInterceptor">
        /// <para>
        /// The type of the <see cref="IInterceptor" />.
        /// </para>
        /// </typeparam>
        /// <param name="configure">
        /// <para>
        /// The <see cref="Func{T,TResult}" /> delegate with a <see cref="IServiceResolver" /> signature.
        /// </para>
        /// </param>
        void Intercept<TInterceptor>(Func<IServiceResolver, TInterceptor> configure) where TInterceptor : IInterceptor;
    }
}
