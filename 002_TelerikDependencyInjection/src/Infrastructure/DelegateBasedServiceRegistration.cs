/*
 * A registration whose instances come from a caller-supplied factory delegate, with lifetime left
 * to its scope. Every GetInstance first pushes the factory and the create and activate callbacks
 * onto the current scope, then lets the scope decide whether to call the factory or return a
 * cached instance. The generic subclass only supplies typeof(TService) as the service type.
 */
namespace Telerik.DependencyInjection.Infrastructure
{
    using System;
    using Telerik.DependencyInjection.Abstraction;

    public class DelegateBasedServiceRegistration : ContainerCreatedServiceRegistration
    {
        public DelegateBasedServiceRegistration(System.Type serviceType, Func<IServiceResolver, object> factory)
            : base(serviceType)
        {
            Invariant.IsNotNull(factory, "factory");

            this.Factory = factory;
        }

        public Func<IServiceResolver, object> Factory { get; private set; }

        public override object GetInstance(IContainer container)
        {
            Invariant.IsNotNull(container, "container");

            this.UpdateScope();

            return this.Scope.GetInstance(container);
        }

        protected override void UpdateScope()
        {
            base.UpdateScope();
            this.Scope.Factory = this.Factory;
        }
    }

    public class DelegateBasedServiceRegistration<TService> : DelegateBasedServiceRegistration
    {
        public DelegateBasedServiceRegistration(Func<IServiceResolver, object> factory)
            : base(typeof(TService), factory)
        {
        }
    }
}
