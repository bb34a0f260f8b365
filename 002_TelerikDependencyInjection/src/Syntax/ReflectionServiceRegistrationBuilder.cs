/*
 * Fluent builder for registrations built by reflection, adding constructor arguments plus create
 * and activate callbacks in typed and untyped forms. Each setter replaces what the registration
 * held before and returns the builder for chaining.
 */
using System;
using System.Collections.Generic;
using Telerik.DependencyInjection.Extension;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection.Syntax
{
    public class ReflectionServiceRegistrationBuilder : ContainerCreatedServiceRegistrationBuilder<ReflectionBasedServiceRegistration, ReflectionServiceRegistrationBuilder>
    {
        public ReflectionServiceRegistrationBuilder(ReflectionBasedServiceRegistration item)
            : base(item)
        {
        }

        public virtual ReflectionServiceRegistrationBuilder ConstructorArguments(IDictionary<string, object> arguments)
        {
            Invariant.IsNotNull(arguments, "arguments");

            // An empty dictionary leaves existing arguments untouched; a non-empty one replaces
            // them wholesale, so {x=1} after {x=0, y=2} leaves only {x=1}.
            if (!arguments.IsEmpty())
            {
                ServiceRegistration.ConstructorArguments.Clear();
                ServiceRegistration.ConstructorArguments.AddRange(arguments);
            }

            return this;
        }

        public virtual ReflectionServiceRegistrationBuilder ConstructorArguments(object arguments)
        {
            Invariant.IsNotNull(arguments, "arguments");

            // Converts the object with the ToDictionary extension and reuses the dictionary
            // overload, including its empty-means-unchanged rule.
            return ConstructorArguments(arguments.ToDictionary());
        }

        public virtual ReflectionServiceRegistrationBuilder OnCreate<TService>(Action<IContainer, TService> createCallback)
        {
            Invariant.IsNotNull(createCallback, "createCallback");

            // The cast to TService happens at invocation and throws on a mismatched instance.
            ServiceRegistration.CreateCallback = (container, service) => createCallback(container, (TService)service);

            return this;
        }

        public virtual ReflectionServiceRegistrationBuilder OnCreate(Action<IContainer, object> createCallback)
        {
            Invariant.IsNotNull(createCallback, "createCallback");

            // Typed and untyped overloads write the same CreateCallback, so whichever form is
            // called last wins.
            ServiceRegistration.CreateCallback = (container, service) => createCallback(container, service);

            return this;
        }

        public virtual ReflectionServiceRegistrationBuilder OnActivate<TService>(Action<IContainer, TService> activateCallback)
        {
            Invariant.IsNotNull(activateCallback, "activateCallback");

            // The cast to TService happens at invocation and throws on a mismatched instance.
            ServiceRegistration.ActivateCallback = (container, service) => activateCallback(container, (TService)service);

            return this;
        }

        public virtual ReflectionServiceRegistrationBuilder OnActivate(Action<IContainer, object> activateCallback)
        {
            Invariant.IsNotNull(activateCallback, "activateCallback");

            // Shares ActivateCallback with the typed overload; the last call of either form wins.
            ServiceRegistration.ActivateCallback = (container, service) => activateCallback(container, service);

            return this;
        }
    }
}
