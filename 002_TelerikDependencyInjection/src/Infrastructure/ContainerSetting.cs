/*
 * Holds the scope type a container uses when none is given, copied at construction from a static
 * default that starts as KnownTypes.TransientType, so changing the static default affects only
 * settings created afterwards.
 */
using System;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ContainerSetting
    {
        private static Type defaultScopeType = KnownTypes.TransientType;

        private Type scopeType;

        public ContainerSetting()
        {
            scopeType = defaultScopeType;
        }

        public static Type DefaultScopeType
        {
            get { return defaultScopeType; }
            // Reassigning the current value returns early; any other value, null included, goes
            // through IsNotInvalidScope.
            set
            {
                if (defaultScopeType == value)
                    return;

                Invariant.IsNotInvalidScope(value, "value");

                defaultScopeType = value;
            }
        }

        public Type ScopeType
        {
            get { return scopeType; }
            set
            {
                // A null assignment is ignored and keeps the current scope type.
                if (value == null)
                    return;

                Invariant.IsNotInvalidScope(value, "value");

                scopeType = value;
            }
        }
    }
}
