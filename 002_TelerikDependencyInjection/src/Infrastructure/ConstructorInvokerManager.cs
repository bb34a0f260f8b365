/*
 * Picks a constructor for a type and caches a delegate that calls it, keyed by the type together
 * with the supplied arguments dictionary. Create orders the candidate constructors. It prefers one
 * marked with the use attribute, then a public parameterless one, and otherwise takes the first
 * constructor whose parameters can all be supplied. The injected IConstructorInvokerFactory turns
 * the chosen constructor into the delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ConstructorInvokerManager : CacheBase<ConstructorInvokerManagerCacheKey, Func<IServiceResolver, object>>, IConstructorInvokerManager
    {
        private readonly bool allowNonpublic;
        private readonly IConstructorInvokerFactory invokerFactory;

        public ConstructorInvokerManager(bool allowNonpublic, IConstructorInvokerFactory invokerFactory)
        {
            Invariant.IsNotNull(invokerFactory, "invokerFactory");

            this.allowNonpublic = allowNonpublic;
            this.invokerFactory = invokerFactory;
        }

        public Func<IServiceResolver, object> GetInvoker(Type type, IDictionary<string, object> arguments, IContainer container)
        {
            Invariant.IsNotNull(type, "type");
            Invariant.IsNotNull(container, "container");

            var cacheKey = new ConstructorInvokerManagerCacheKey(type, arguments);

            // The container is not part of the cache key, so registration checks run only when a
            // key is first built, and a cached delegate does not reflect later registrations.
            return this.GetOrCreate(cacheKey, () => this.Create(type, arguments, container));
        }

        private Func<IServiceResolver, object> Create(Type type, IDictionary<string, object> arguments, IContainer container)
        {
            var bindingFlags = BindingFlags.Instance | BindingFlags.Public;

            if (this.allowNonpublic)
            {
                bindingFlags |= BindingFlags.NonPublic;
            }

            // Public constructors come first, and within each group the ones with more parameters
            // come first.
            var constructors = type.GetConstructors(bindingFlags)
                .OrderByDescending(ctor => ctor.IsPublic)
                .ThenByDescending(ctor => ctor.GetParameters().Length)
                .ToList();

            // LastOrDefault takes the marked constructor lowest in that order, for example a
            // non-public or shorter one over a public longer one. When nothing is marked, a public
            // parameterless constructor wins over any constructor with parameters.
            var constructor = constructors.Where(ctor => ctor.IsDefined(KnownTypes.UseAttributeType, true)).LastOrDefault() ??
                              constructors.LastOrDefault(ctor => ctor.IsPublic && ctor.GetParameters().Length == 0);

            var invoker = constructor != null
                ? this.invokerFactory.Create(constructor, arguments, container)
                : this.Create(constructors, arguments, container);

            if (invoker == null)
            {
                throw new ArgumentException(Messages.UnableToFindAMatchingConstructorForSpecifiedType.FormatWith(type.FullName, "type"));
            }

            return invoker;
        }

        private Func<IServiceResolver, object> Create(IEnumerable<ConstructorInfo> constructors, IDictionary<string, object> arguments, IContainer container)
        {
            Func<IServiceResolver, object> invoker = null;

            foreach (var constructor in constructors)
            {
                var ableToCreate = true;

                // A parameter counts as satisfiable when one of these holds: it is given by name
                // in arguments, its type is registered under its service name or without one, it
                // is an enumerable whose element type is registered or creatable, or its type is
                // creatable.
                foreach (var parameter in constructor.GetParameters())
                {
                    if (!arguments.IsNullOrEmpty() && arguments.ContainsKey(parameter.Name))
                    {
                        continue;
                    }

                    var parameterType = parameter.ParameterType;
                    var serviceName = parameter.GetServiceName();

                    if ((serviceName.IsEmpty() && !container.IsRegistered(parameterType)) ||
                        (!serviceName.IsEmpty() && !container.IsRegistered(parameterType, serviceName)))
                    {
                        var elementType = parameterType.TryGetEnumerableElementType();
                        if (elementType != null)
                        {
                            if (!container.IsRegistered(elementType) && !elementType.CanCreate())
                            {
                                ableToCreate = false;
                            }
                        }
                        else if (!parameterType.CanCreate())
                        {
                            ableToCreate = false;
                        }
                    }
                }

                // Example: with public constructors (IA, IB) and (IA), and IB neither registered
                // nor creatable, the first is rejected and the (IA) constructor is used.
                if (ableToCreate)
                {
                    invoker = this.invokerFactory.Create(constructor, arguments, container);

                    break;
                }
            }

            return invoker;
        }
    }
}
