/*
 * Collects service mappings, lets a caller's action see and change every mapping, then registers
 * each mapping not marked ignored into a container. A mapping without a decorate callback becomes
 * a reflection-based registration of its service type that carries its constructor arguments. A
 * mapping with a decorate callback registers the implementation as itself and registers the
 * service through a delegate that resolves that implementation and passes it to the callback. In
 * both cases the default flag or name, the scope and both callbacks are copied onto the
 * registration afterwards.
 */
namespace Telerik.DependencyInjection.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Telerik.DependencyInjection.Abstraction;
    using Telerik.DependencyInjection.Extension;

    /// <summary>
    /// Collects the mappings that the conventions find and registers them in a container.
    /// </summary>
    public class ServiceMappingCatalog : IServiceMappingCatalog
    {
        /// <summary>
        /// RegisterDecorated is generic in a service type that is only known at run time, so it is
        /// looked up once here and closed with MakeGenericMethod for each decorated mapping.
        /// </summary>
        private static readonly MethodInfo registerDecoratedMethod =
            typeof(ServiceMappingCatalog).GetMethod("RegisterDecorated", BindingFlags.NonPublic | BindingFlags.Static);

        private readonly List<Mapping> mappings = new List<Mapping>();

        public void Add(Type serviceType, Type implementationType, bool isDefault)
        {
            this.mappings.Add(new Mapping(serviceType, implementationType) { IsDefault = isDefault });
        }

        public void Register(IServiceContainer container, Action<Mapping> mappingAction)
        {
            Invariant.IsNotNull(container, "container");
            Invariant.IsNotNull(mappingAction, "mappingAction");

            // Every mapping is shown to the action before any is registered.
            this.mappings.Each(mappingAction);

            // Mappings are registered in the order they were added, after the action has run over
            // all of them.
            foreach (var mapping in this.mappings)
            {
                if (!mapping.ShouldIgnore)
                {
                    Register(container, mapping);
                }
            }
        }

        private static void Register(IServiceContainer container, Mapping mapping)
        {
            ContainerCreatedServiceRegistration registration;

            if (mapping.DecorateCallback == null)
            {
                ReflectionBasedServiceRegistration reflectionBasedItem = container.Register(mapping.ServiceType, mapping.ImplementationType);
                reflectionBasedItem.ConstructorArguments.AddRange(mapping.ConstructorArguments);
                registration = reflectionBasedItem;
            }
            else
            {
                // The implementation is registered as itself, with the constructor arguments, and
                // the service resolves to what the decorator makes of it.
                container.Register(mapping.ImplementationType).ConstructorArguments(mapping.ConstructorArguments);
                // The cast holds because RegisterDecorated returns a
                // DelegateBasedServiceRegistration typed as ContainerCreatedServiceRegistration.
                registration = (ContainerCreatedServiceRegistration)registerDecoratedMethod
                    .MakeGenericMethod(mapping.ServiceType)
                    .Invoke(null, new object[] { container, mapping });
            }

            // Only one of the two is set, and the default flag wins, so a default mapping's name
            // is dropped; for example, IsDefault true with Name "x" registers an unnamed default.
            if (mapping.IsDefault)
            {
                registration.IsDefault = true;
            }
            else if (!mapping.Name.IsEmpty())
            {
                registration.Name = mapping.Name;
            }

            // A null scope leaves the registration's scope as it is.
            if (mapping.Scope != null)
            {
                registration.Scope = mapping.Scope;
            }

            // Both callbacks are copied even when null, replacing whatever the registration held.
            registration.CreateCallback = mapping.CreateCallback;
            registration.ActivateCallback = mapping.ActivateCallback;
        }

        private static ContainerCreatedServiceRegistration RegisterDecorated<TService>(IServiceContainer container, Mapping mapping)
        {
            // On every resolve the delegate resolves the implementation type, hands the resolver
            // cast to IContainer and that instance to the decorate callback, and casts the result
            // to TService.
            DelegateBasedServiceRegistration<TService> registration = container.Register(
                resolver => (TService)mapping.DecorateCallback((IContainer)resolver, resolver.Resolve(mapping.ImplementationType)));

            return registration;
        }
    }
}
