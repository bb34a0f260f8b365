namespace Telerik.DependencyInjection.Syntax
{
    using System;
    using Telerik.DependencyInjection.Abstraction;

    /// <summary>
    /// Fluent base; TTServiceRegistrationBuilder is the concrete builder so chained calls return
    /// the derived type.
    /// </summary>
    public abstract class ServiceRegistrationBuilder<TServiceRegistration, TTServiceRegistrationBuilder>
        : IFluentSyntax
        where TServiceRegistration : ServiceRegistration
        where TTServiceRegistrationBuilder : ServiceRegistrationBuilder<TServiceRegistration, TTServiceRegistrationBuilder>
    {
        protected ServiceRegistrationBuilder(TServiceRegistration serviceRegistration)
        {
            Invariant.IsNotNull(serviceRegistration, "serviceRegistration");

            this.ServiceRegistration = serviceRegistration;
        }

        protected TServiceRegistration ServiceRegistration { get; private set; }

        /// <summary>
        /// Lets a builder stand where a registration is expected, returning the same object being
        /// configured.
        /// </summary>
        public static implicit operator TServiceRegistration(ServiceRegistrationBuilder<TServiceRegistration, TTServiceRegistrationBuilder> builder)
        {
            Invariant.IsNotNull(builder, "builder");

            return builder.ToItem();
        }

        public TTServiceRegistrationBuilder AsDefault()
        {
            return this.AsDefault(true);
        }

        public virtual TTServiceRegistrationBuilder AsDefault(bool value)
        {
            var item = this.ServiceRegistration;
            item.IsDefault = value;

            // The cast only yields non-null when the generic argument is the actual runtime type
            // of this builder.
            return this as TTServiceRegistrationBuilder;
        }

        public virtual TTServiceRegistrationBuilder Named(string name)
        {
            var item = this.ServiceRegistration;
            item.Name = name;

            return this as TTServiceRegistrationBuilder;
        }

        internal TServiceRegistration ToItem()
        {
            return this.ServiceRegistration;
        }

        /// <summary>
        /// Explicit interface member so the fluent interface can expose GetType without hiding
        /// object.GetType.
        /// </summary>
        Type IFluentSyntax.GetType()
        {
            return this.GetType();
        }
    }
}
