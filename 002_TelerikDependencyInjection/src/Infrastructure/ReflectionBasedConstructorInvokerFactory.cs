/*
 * Turns a constructor into a delegate that calls it through reflection. For each parameter it
 * decides once, when the delegate is built, where the value will come from: the named arguments
 * dictionary, a registration in the container, all registrations of an element type for collection
 * parameters, or resolving a creatable type. The values themselves come on each call from the
 * resolver passed to the delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ReflectionBasedConstructorInvokerFactory : IConstructorInvokerFactory
    {
        public Func<IServiceResolver, object> Create(ConstructorInfo constructor, IDictionary<string, object> arguments, IContainer container)
        {
            Invariant.IsNotNull(constructor, "constructor");
            Invariant.IsNotNull(container, "container");

            Func<IServiceResolver, object> invoker = null;
            var parameters = constructor.GetParameters();

            if (parameters.IsEmpty())
            {
                invoker = c => constructor.Invoke(null);
            }
            else 
            {
                var invokers = new List<Func<IServiceResolver, object>>();

                foreach (var parameter in parameters)
                {
                    var parameterInvoker = Create(parameter, arguments, container);
                    if (parameterInvoker == null)
                    {
                        // Because this check runs at build time, a constructor with an
                        // unsatisfiable parameter never yields a delegate, and the
                        // ArgumentException names the offending parameter.
                        throw new ArgumentException(ExceptionMessageFormatter.FormatMethod(constructor, parameter), "constructor");
                    }

                    invokers.Add(parameterInvoker);
                }

                // Arguments are resolved in declaration order and resolved again on every
                // invocation.
                Func<IServiceResolver, object[]> toArguments = c => invokers.Select(argumentInvoker => argumentInvoker(c)).ToArray();

                invoker = c => constructor.Invoke(toArguments(c));
            }

            return invoker;
        }

        private static Func<IServiceResolver, object> Create(ParameterInfo parameter, IDictionary<string, object> arguments, IServiceRegistrar container)
        {
            var parameterType = parameter.ParameterType;
            var parameterName = parameter.Name;

            Func<IServiceResolver, object> invoker = null;

            if (!arguments.IsNullOrEmpty() && arguments.ContainsKey(parameterName))
            {
                // The dictionary entry is read when the delegate runs, and the same object is
                // passed to every instance built.
                invoker = c => arguments[parameterName];
            }
            else
            {
                var name = parameter.GetServiceName();

                if ((name.IsEmpty() && container.IsRegistered(parameterType)) ||
                    (!name.IsEmpty() && container.IsRegistered(parameterType, name)))
                {
                    invoker = Create(parameterType, name);
                }
                else
                {
                    var elementType = parameterType.TryGetEnumerableElementType();
                    if (elementType != null)
                    {
                        // Unlike the property factory, this branch also accepts an element type
                        // that is only creatable, not registered. Example: for a parameter of type
                        // IPlugin[] with IPlugin registered, the array branch converts the
                        // resolved services with ToArray. Shapes that are neither arrays nor lists
                        // or collections receive the AsEnumerable result.
                        if (container.IsRegistered(elementType) || elementType.CanCreate())
                        {
                            invoker = c => c.ResolveAll(elementType).AsEnumerable(elementType);

                            if (parameterType.IsArray)
                            {
                                invoker = c => c.ResolveAll(elementType).ToArray(elementType);
                            }
                            else if (parameterType.IsGenericListOrCollection(elementType))
                            {
                                invoker = c => c.ResolveAll(elementType).ToList(elementType);
                            }
                        }
                    }
                    else if (parameterType.CanCreate())
                    {
                        invoker = Create(parameterType, name);
                    }
                }
            }

            return invoker;
        }

        private static Func<IServiceResolver, object> Create(Type parameterType, string name)
        {
            // An empty service name means an unnamed resolve.
            return name.IsEmpty()
                ? (Func<IServiceResolver, object>)(c => c.Resolve(parameterType))
                : (Func<IServiceResolver, object>)(c => c.Resolve(parameterType, name));
        }
    }
}
