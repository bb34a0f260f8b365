/*
 * Creates an instance with Activator, using the parameterless overload when args is null or empty,
 * and casts it to TInstance, which throws if the object is not one.
 */
using System;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    internal static class ObjectFactory
    {
        public static TInstance CreateInstance<TInstance>(Type type, params object[] args)
        {
            var instance = args.IsNullOrEmpty()
                ? Activator.CreateInstance(type)
                : Activator.CreateInstance(type, args);

            return (TInstance) instance;
        }
    }
}
