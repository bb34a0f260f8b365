/*
 * Fluent builder for registrations created by a factory delegate, adding typed create and activate
 * callbacks stored on the registration as object-typed delegates.
 */
using System;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection.Syntax
{
    public class DelegateBasedServiceRegistrationBuilder<TService> :
            ContainerCreatedServiceRegistrationBuilder<DelegateBasedServiceRegistration<TService>, DelegateBasedServiceRegistrationBuilder<TService>>
    {
        public DelegateBasedServiceRegistrationBuilder(DelegateBasedServiceRegistration<TService> serviceRegistration)
            : base(serviceRegistration)
        {
        }

        public virtual DelegateBasedServiceRegistrationBuilder<TService> OnCreate(Action<IContainer, TService> createCallback)
        {
            Invariant.IsNotNull(createCallback, "createCallback");

            // The cast to TService runs when the callback is invoked and throws if the instance is
            // not one; each call replaces the previous callback.
            ServiceRegistration.CreateCallback = (container, service) => createCallback(container, (TService) service);

            return this;
        }

        public virtual DelegateBasedServiceRegistrationBuilder<TService> OnActivate(Action<IContainer, TService> activateCallback)
        {
            Invariant.IsNotNull(activateCallback, "activateCallback");

            // Same wrapping as OnCreate, written to ActivateCallback; the last call wins.
            ServiceRegistration.ActivateCallback = (container, service) => activateCallback(container, (TService)service);

            return this;
        }
    }
}
