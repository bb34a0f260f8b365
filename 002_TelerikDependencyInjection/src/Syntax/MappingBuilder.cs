/*
 * Fluent wrapper that edits a single Mapping in place: every method writes to that Mapping and
 * most return the same builder for chaining, and the implicit conversion hands back that Mapping
 * itself rather than a copy. Typed callbacks are adapted to the object-typed slots on Mapping by
 * casting the service when the callback runs.
 */
namespace Telerik.DependencyInjection.Syntax
{
    using System;
    using System.Collections.Generic;
    using Telerik.DependencyInjection.Abstraction;
    using Telerik.DependencyInjection.Extension;
    using Telerik.DependencyInjection.Infrastructure;

    public class MappingBuilder : IFluentSyntax
    {
        public MappingBuilder(Mapping mapping)
        {
            Invariant.IsNotNull(mapping, "mapping");

            this.Mapping = mapping;
        }

        public Type ServiceType
        {
            get { return this.Mapping.ServiceType; }
        }

        public Type ImplementationType
        {
            get { return this.Mapping.ImplementationType; }
        }

        protected Mapping Mapping { get; private set; }

        public static implicit operator Mapping(MappingBuilder builder)
        {
            Invariant.IsNotNull(builder, "builder");

            return builder.ToMapping();
        }

        public void Ignore()
        {
            this.Ignore(true);
        }

        /// <summary>
        /// Ignore returns void, so it must be the last call of a chain.
        /// </summary>
        public virtual void Ignore(bool value)
        {
            this.Mapping.ShouldIgnore = value;
        }

        public virtual MappingBuilder ConstructorArguments(IDictionary<string, object> arguments)
        {
            Invariant.IsNotNull(arguments, "arguments");

            var ctorArgs = this.Mapping.ConstructorArguments;
            // Replaces instead of merging: after ConstructorArguments(a) then
            // ConstructorArguments(b), only b's entries remain.
            ctorArgs.Clear();
            ctorArgs.AddRange(arguments);

            return this;
        }

        public virtual MappingBuilder ConstructorArguments(object arguments)
        {
            Invariant.IsNotNull(arguments, "arguments");

            return this.ConstructorArguments(arguments.ToDictionary());
        }

        public MappingBuilder AsDefault()
        {
            return this.AsDefault(true);
        }

        /// <summary>
        /// Order matters because Mapping resets the other setting: .Named("x").AsDefault() ends
        /// unnamed, while .AsDefault().Named("x") ends not default.
        /// </summary>
        public virtual MappingBuilder AsDefault(bool value)
        {
            this.Mapping.IsDefault = value;

            return this;
        }

        public virtual MappingBuilder Named(string name)
        {
            this.Mapping.Name = name;

            return this;
        }

        public virtual MappingBuilder Scope(IScope newScope)
        {
            Invariant.IsNotNull(newScope, "newScope");

            // Mapping's setter disposes the scope this replaces.
            this.Mapping.Scope = newScope;

            return this;
        }

        public MappingBuilder Scope<TScope>()
            where TScope : IScope, new()
        {
            // Creates a new TScope on every call, so scope objects aren't shared between mappings.
            return this.Scope(new TScope());
        }

        public virtual MappingBuilder OnCreate<TService>(Action<IServiceResolver, TService> createCallback)
        {
            Invariant.IsNotNull(createCallback, "createCallback");

            // Each call replaces the previous callback rather than adding one; if the service
            // isn't a TService, the cast throws InvalidCastException when the callback runs.
            this.Mapping.CreateCallback = (container, service) => createCallback.Invoke(container, (TService)service);

            return this;
        }

        public virtual MappingBuilder DecorateWith<TService>(Func<IServiceResolver, TService, TService> decorateCallback)
        {
            Invariant.IsNotNull(decorateCallback, "decorateCallback");

            // The lambda returns the decorator's result, letting it hand back a different TService
            // instance than the one it received.
            this.Mapping.DecorateCallback = (container, service) => decorateCallback(container, (TService)service);

            return this;
        }

        public virtual MappingBuilder OnActivate<TService>(Action<IServiceResolver, TService> activateCallback)
        {
            Invariant.IsNotNull(activateCallback, "activateCallback");

            this.Mapping.ActivateCallback = (container, service) => activateCallback.Invoke(container, (TService)service);

            return this;
        }

        internal Mapping ToMapping()
        {
            return this.Mapping;
        }

        Type IFluentSyntax.GetType()
        {
            // The explicit interface member isn't reachable through this, so the call binds to
            // object.GetType and returns the runtime type without recursing.
            return this.GetType();
        }
    }
}
