/*
 * Builds method-injection invokers with plain reflection instead of compiled expressions. Create
 * builds one resolver delegate for each parameter. It then returns an action that evaluates those
 * delegates and calls MethodInfo.Invoke on the target. A parameter is filled by a registered
 * service with an optional name, or by all instances of an enumerable's element type shaped as an
 * array, list or sequence. Failing that, a concrete type that can be created is used. An
 * unsatisfiable parameter throws ArgumentException when the invoker is created, not when it runs.
 */
using System.Collections.Generic;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;
using System.Reflection;
using System;
using System.Linq;

namespace Telerik.DependencyInjection.Infrastructure
{
    /// <summary>
    /// Implements a method factory which creates method invokers using reflection.
    /// </summary>
    public class ReflectionBasedMethodInvokerFactory : IMemberInvokerFactory<MethodInfo>
    {
        public Action<IServiceResolver, object> Create(MethodInfo member, IContainer container)
        {
            Invariant.IsNotNull(member, "member");
            Invariant.IsNotNull(container, "lookup");

            IList<Func<IServiceResolver, object>> invokers = new List<Func<IServiceResolver, object>>();

            // Delegates are collected in parameter order, which Invoke relies on to match
            // arguments to parameters.
            foreach (var parameter in member.GetParameters())
            {
                var expression = Create(parameter, container);

                if (expression == null)
                {
                    throw new ArgumentException(
                        ExceptionMessageFormatter.FormatMethod(member, parameter),
                        "member");
                }

                invokers.Add(Create(parameter, container));
            }

            // Every run of the action resolves all arguments anew, so services are not cached
            // between calls.
            Func<IServiceResolver, object[]> toArguments = 
                resolver => invokers.Select(invoker => invoker(resolver)).ToArray();

            // The instance is passed to Invoke unchanged. Exceptions thrown by the target method
            // arrive wrapped in TargetInvocationException.
            Action<IServiceResolver, object> action = 
                (resolver, instance) => member.Invoke(instance, toArguments(resolver));

            return action;
        }

        /// <summary>
        /// Returns null when no source fits the parameter, and the caller turns that into an
        /// ArgumentException.
        /// </summary>
        private static Func<IServiceResolver, object> Create(ParameterInfo parameter, IServiceRegistrar container)
        {
            var type = parameter.ParameterType;
            var name = parameter.GetServiceName();

            Func<IServiceResolver, object> @delegate = null;

            // A blank name checks the unnamed registration, and any other name checks only the
            // registration with that name.
            if (((name.IsEmpty() && container.IsRegistered(type)) ||
                 (!name.IsEmpty() && container.IsRegistered(type, name))))
            {
                // Found registered service
                @delegate = Create(type, name);
            }
            else
            {
                var elementType = type.TryGetEnumerableElementType();
                if (elementType != null)
                {
                    if ((container.IsRegistered(elementType) || elementType.CanCreate()))
                    {
                        // The default shape is the ResolveAll result as a sequence of the element
                        // type, and the array and list checks below replace it.
                        @delegate =
                            resolver => resolver.ResolveAll(elementType).AsEnumerable(elementType);

                        if (type.IsArray)
                        {
                            @delegate =
                                resolver => resolver.ResolveAll(elementType).ToArray(elementType);
                        }
                        else if (type.IsGenericListOrCollection(elementType))
                        {
                            @delegate =
                                resolver => resolver.ResolveAll(elementType).ToList(elementType);
                        }
                    }
                }
                else if (type.CanCreate())
                {
                    @delegate = Create(type, name);
                }
            }

            return @delegate;
        }

        /// <summary>
        /// Creates a delegate that resolves the type by name when the name is not blank, and
        /// without a name otherwise.
        /// </summary>
        private static Func<IServiceResolver, object> Create(Type type, string name)
        {
            return name.IsEmpty() ?
                new Func<IServiceResolver, object>(c => c.Resolve(type)) :
                new Func<IServiceResolver, object>(c => c.Resolve(type, name));
        }
    }
}
