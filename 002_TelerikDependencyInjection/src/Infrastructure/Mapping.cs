/*
 * Holds the settings for one service-to-implementation mapping: the two types, whether to skip it,
 * named constructor arguments, a lifetime scope, and create, decorate and activate callbacks. Name
 * and IsDefault exclude each other, since changing either resets the other, and replacing the
 * scope disposes the previous one.
 */
namespace Telerik.DependencyInjection.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using Telerik.DependencyInjection.Abstraction;
    using Telerik.DependencyInjection.Extension;

    public class Mapping : ISupportsScope
    {
        private string name;

        private bool isDefault;

        private IScope scope;

        public Mapping(System.Type serviceType, System.Type implementationType)
        {
            Invariant.IsNotNull(serviceType, "serviceType");
            Invariant.IsNotNull(implementationType, "implementorType");

            this.ServiceType = serviceType;
            this.ImplementationType = implementationType;
            // Argument names match case-insensitively, so entries "Count" and "count" are the same
            // key.
            this.ConstructorArguments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public Type ServiceType { get; private set; }

        public Type ImplementationType { get; private set; }

        public bool ShouldIgnore { get; set; }

        public IDictionary<string, object> ConstructorArguments { get; private set; }

        public bool IsDefault
        {
            get { return this.isDefault; }
            // Only a real change clears the name: IsDefault = true after Name = "x" leaves Name
            // null, while assigning the current value again keeps it.
            set
            {
                if (this.isDefault == value)
                {
                    return;
                }

                this.isDefault = value;
                this.name = null;
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                // Null becomes empty and whitespace is trimmed, so "  svc " is stored as "svc"; an
                // unchanged name returns before IsDefault is touched, otherwise IsDefault is
                // cleared.
                var newName = (value ?? string.Empty).Trim();
                if (this.name.IsCaseSensitiveEqual(newName))
                {
                    return;
                }

                this.name = newName;
                this.isDefault = false;
            }
        }

        public IScope Scope
        {
            get { return this.scope; }
            set
            {
                Invariant.IsNotNull(value, "value");

                // Re-assigning the held scope returns early, so it isn't disposed while still in
                // use.
                if (this.scope == value)
                {
                    return;
                }

                if (this.scope != null)
                {
                    this.scope.Dispose();
                }

                this.scope = value;
            }
        }

        public Action<IContainer, object> CreateCallback { get; set; }

        public Func<IContainer, object, object> DecorateCallback { get; set; }

        public Action<IContainer, object> ActivateCallback { get; set; }
    }
}
