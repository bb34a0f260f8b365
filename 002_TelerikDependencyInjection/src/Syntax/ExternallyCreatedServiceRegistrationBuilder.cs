/*
 * Fluent builder for a registration of an externally created instance; besides the inherited
 * AsDefault and Named, ContainerOwned calls TakeOwnership on the wrapped registration and,
 * returning void, ends the chain.
 */
namespace Telerik.DependencyInjection.Syntax
{
    using Telerik.DependencyInjection.Infrastructure;

    public class ExternallyCreatedServiceRegistrationBuilder
        : ServiceRegistrationBuilder<ExternallyCreatedServiceRegistration, ExternallyCreatedServiceRegistrationBuilder>
    {
        public ExternallyCreatedServiceRegistrationBuilder(ExternallyCreatedServiceRegistration serviceRegistration)
            : base(serviceRegistration)
        {
        }

        public virtual void ContainerOwned()
        {
            this.ServiceRegistration.TakeOwnership();
        }
    }
}
