/*
 * Wraps one ServiceRegistration and sets its default flag and name in place; the implicit
 * conversion and ToItem hand back that same registration, not a copy.
 */
namespace Telerik.DependencyInjection.Syntax
{
    using System;
    using Telerik.DependencyInjection.Abstraction;

    /// <summary>
    /// Fluent base; TServiceRegistrationBuilder is the concrete builder so chained calls return
    /// the derived type.
    /// </summary>
    public abstract class ServiceRegistrationBuilder<TServiceRegistration, TServiceRegistrationBuilder>
        : IFluentSyntax
        where TServiceRegistration : ServiceRegistration
        where TServiceRegistrationBuilder : ServiceRegistrationBuilder<TServiceRegistration, TServiceRegistrationBuilder>
    {
        protected ServiceRegistrationBuilder(TServiceRegistration serviceRegistration)
        {
            Invariant.IsNotNull(serviceRegistration, "serviceRegistration");

            this.ServiceRegistration = serviceRegistration;
        }

        protected TServiceRegistration ServiceRegistration { get; private set; }

        public static implicit operator TServiceRegistration(ServiceRegistrationBuilder<TServiceRegistration, TServiceRegistrationBuilder> builder)
        {
            Invariant.IsNotNull(builder, "builder");

            return builder.ToItem();
        }

        /// <summary>
        /// Shorthand for AsDefault(true), so derived overrides of AsDefault(bool) also apply here.
        /// </summary>
        public TServiceRegistrationBuilder AsDefault()
        {
            return this.AsDefault(true);
        }

        public virtual TServiceRegistrationBuilder AsDefault(bool value)
        {
            this.ServiceRegistration.IsDefault = value;

            // The as cast needs the derived class to pass itself as TServiceRegistrationBuilder,
            // as ExternallyCreatedServiceRegistrationBuilder does; naming any other builder makes
            // this return null.
            return this as TServiceRegistrationBuilder;
        }

        public virtual TServiceRegistrationBuilder Named(string name)
        {
            this.ServiceRegistration.Name = name;

            return this as TServiceRegistrationBuilder;
        }

        internal TServiceRegistration ToItem()
        {
            return this.ServiceRegistration;
        }

        /// <summary>
        /// Binds to object.GetType because the explicit interface member isn't visible through
        /// this, so there is no recursion.
        /// </summary>
        Type IFluentSyntax.GetType()
        {
            return this.GetType();
        }
    }
}
