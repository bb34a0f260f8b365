/*
 * Finds the instance methods of a type that carry the execute attribute. It keeps only those whose
 * parameters can all be supplied, orders them by execution order, and turns each into an invoker
 * delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    /// <summary>
    /// The invoker list for each type is cached by its type handle. The container passed on the
    /// first request for a type therefore fixes the result for every later request.
    /// </summary>
    public class MethodInvokerManager : CacheBase<RuntimeTypeHandle, IEnumerable<Action<IServiceResolver, object>>>, IMemberInvokerManager
    {
        /// <summary>
        /// When true, non-public instance methods are searched as well as public ones.
        /// </summary>
        private readonly bool allowNonpublic;

        private readonly IMemberInvokerFactory<MethodInfo> invokerFactory;

        public MethodInvokerManager(bool allowNonpublic, IMemberInvokerFactory<MethodInfo> invokerFactory)
        {
            Invariant.IsNotNull(invokerFactory, "invokerFactory");

            this.allowNonpublic = allowNonpublic;
            this.invokerFactory = invokerFactory;
        }

        public IEnumerable<Action<IServiceResolver, object>> GetInvokers(Type type, IContainer container)
        {
            Invariant.IsNotNull(type, "type");
            Invariant.IsNotNull(container, "container");

            return this.GetOrCreate(type.TypeHandle, () =>
            {
                return Create(type, container);
            });
        }

        /// <summary>
        /// A parameter is accepted if any of these holds: its type is registered (by service name,
        /// when it has one); it is an enumerable whose element type is registered or creatable; or
        /// its own type is creatable. For example, IEnumerable&lt;IFoo&gt; passes when IFoo is
        /// registered.
        /// </summary>
        private static bool IsKnownOrCreatableParameterType(ParameterInfo parameter, IServiceRegistrar container)
        {
            var name = parameter.GetServiceName();
            var parameterType = parameter.ParameterType;
            // && binds tighter than ||, so this reads as (no name and registered by type) or
            // (named and registered under that name).
            var registered = name.IsEmpty() && container.IsRegistered(parameterType) || !name.IsEmpty() && container.IsRegistered(parameterType, name);

            if (!registered)
            {
                var elementType = parameterType.TryGetEnumerableElementType();
                registered = elementType != null && (container.IsRegistered(elementType) || elementType.CanCreate());
            }

            if (!registered)
            {
                registered = parameterType.CanCreate();
            }

            return registered;
        }

        private IEnumerable<Action<IServiceResolver, object>> Create(Type type, IContainer container)
        {
            var flags = (BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);

            if (allowNonpublic)
            {
                flags = flags | BindingFlags.NonPublic;
            }

            // Methods with any parameter that cannot be supplied are left out instead of causing
            // an error. OrderBy is stable, so methods with equal order keep the order in which
            // GetMethods returned them.
            var invokers = type
                .GetMethods(flags)
                .Where(method => method.IsDefined(KnownTypes.ExecuteAttributeType, true))
                .Where(method => method.GetParameters().All(parameter => IsKnownOrCreatableParameterType(parameter, container)))
                .Select(method => new
                {
                    Method = method,
                    Order = method.GetExecutionOrder()
                })
                .OrderBy(info => info.Order)
                .Select(info => info.Method)
                .Select(method => this.invokerFactory.Create(method, container))
                .ToList();

            return invokers;
        }
    }
}
