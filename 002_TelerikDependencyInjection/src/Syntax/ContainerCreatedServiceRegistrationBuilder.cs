/*
 * Base for fluent builders of registrations the container instantiates, adding scope selection
 * that writes into the wrapped registration and returns the concrete builder for chaining.
 */
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection.Syntax
{
    /// <summary>
    /// The self-referencing builder parameter lets Scope return the derived builder, so derived
    /// methods stay available after Scope in a chain.
    /// </summary>
    public abstract class ContainerCreatedServiceRegistrationBuilder<TServiceRegistration, TServiceRegistrationBuilder> :
        ServiceRegistrationBuilder<TServiceRegistration, TServiceRegistrationBuilder>
        where TServiceRegistration : ContainerCreatedServiceRegistration
        where TServiceRegistrationBuilder : ContainerCreatedServiceRegistrationBuilder<TServiceRegistration, TServiceRegistrationBuilder>
    {
        protected ContainerCreatedServiceRegistrationBuilder(TServiceRegistration serviceRegistration)
            : base(serviceRegistration)
        {
        }

        public virtual TServiceRegistrationBuilder Scope(IScope newScope)
        {
            Invariant.IsNotNull(newScope, "newScope");

            this.ServiceRegistration.Scope = newScope;

            // The as cast is null only if a subclass names a builder type other than itself as the
            // second type argument.
            return this as TServiceRegistrationBuilder;
        }

        /// <summary>
        /// Creates a new TScope each call through its parameterless constructor.
        /// </summary>
        public TServiceRegistrationBuilder Scope<TScope>() where TScope: IScope, new()
        {
            return Scope(new TScope());
        }
    }
}
