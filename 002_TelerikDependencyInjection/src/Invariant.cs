/*
 * Argument guards that throw ArgumentNullException, ArgumentException or
 * ArgumentOutOfRangeException, each with a formatted message naming the parameter. The type checks
 * build on each other: the mapping and scope checks call the implementation check, which starts
 * with the null check.
 */
using System;
using System.Diagnostics;
using Telerik.DependencyInjection.Extension;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection
{
    internal static class Invariant
    {
        [DebuggerStepThrough]
        public static void IsNotNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName, Messages.CannnotBeNull.FormatWith(parameterName));
            }
        }

        [DebuggerStepThrough]
        public static void IsNotBlank(string value, string parameterName)
        {
            // A null value throws ArgumentNullException first, so only non-null strings reach the
            // blank test.
            IsNotNull(value, parameterName);

            if (value.IsEmpty())
            {
                throw new ArgumentException(Messages.CannnotBeBlank.FormatWith(parameterName), parameterName);
            }
        }

        [DebuggerStepThrough]
        public static void IsNotNegative(int value, string parameterName)
        {
            // Zero passes; only values below zero throw.
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(parameterName, "\"{0}\" cannot be negative integer.".FormatWith(parameterName));
            }
        }

        [DebuggerStepThrough]
        public static void IsNotInvalidScope(System.Type scopeType, string parameterName)
        {
            // The implementation check receives the fixed name "scopeType", not parameterName, so
            // errors from it report that name.
            IsNotInvalidImplementation(scopeType, "scopeType");

            // The scope type must be assignable to the scope interface. The message lists the
            // scope type first and the interface second.
            if (!KnownTypes.ScopeInterfaceType.IsAssignableFrom(scopeType))
            {
                throw new ArgumentException(Messages.TheRequestingTypeCannotBeAssignedToVariablesOfRegisteringType.FormatWith(scopeType.FullName, KnownTypes.ScopeInterfaceType.FullName), parameterName);
            }
        }

        [DebuggerStepThrough]
        public static void IsNotInvalidImplementation(System.Type implementationType, string parameterName)
        {
            IsNotNull(implementationType, parameterName);

            // Accessibility is checked before creatability, so a type that is both inaccessible
            // and abstract is reported as inaccessible.
            if (!implementationType.IsAccessible())
            {
                throw new ArgumentException(Messages.TheTypeIsNotAccessible.FormatWith(implementationType.FullName), parameterName);
            }

            if (!implementationType.CanCreate())
            {
                throw new ArgumentException(Messages.TheSpecifiedTypeCannotBeAnAbstractOrInterfaceType.FormatWith(implementationType.FullName), parameterName);
            }
        }

        [DebuggerStepThrough]
        public static void IsNotInvalidMapping(System.Type serviceType, System.Type implementationType, string serviceTypeParameterName, string implementationTypeParameterName)
        {
            IsNotNull(serviceType, serviceTypeParameterName);
            IsNotInvalidImplementation(implementationType, implementationTypeParameterName);

            // The assignability check is skipped when either type is an open generic definition,
            // since those are not assignable to each other.
            if (!(serviceType.IsGenericTypeDefinition || implementationType.IsGenericTypeDefinition) && !serviceType.IsAssignableFrom(implementationType))
            {
                // Example: mapping IDisposable to a concrete class that does not implement it
                // throws here, reported under the service type's parameter name.
                throw new ArgumentException(Messages.TheRequestingTypeCannotBeAssignedToVariablesOfRegisteringType.FormatWith(implementationType.FullName, serviceType.FullName), serviceTypeParameterName);
            }
        }
    }
}
