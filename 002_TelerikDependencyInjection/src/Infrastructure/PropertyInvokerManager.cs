/*
 * Works out, once per runtime type, the list of actions that set a type's injectable properties,
 * and Container.Inject calls each one with the container and the object. A property qualifies when
 * it has a setter, lacks the ignore-injection attribute, and its type is registered, is an
 * enumerable of a registered or creatable element type, or can be created. Qualifying properties
 * are sorted by execution order and turned into actions by the supplied factory.
 */
namespace Telerik.DependencyInjection.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using Abstraction;
    using Extension;

    public class PropertyInvokerManager : CacheBase<RuntimeTypeHandle, IEnumerable<Action<IServiceResolver, object>>>, IMemberInvokerManager
    {
        private readonly bool allowNonpublic;
        private readonly IMemberInvokerFactory<PropertyInfo> invokerFactory;

        public PropertyInvokerManager(bool allowNonpublic, IMemberInvokerFactory<PropertyInfo> invokerFactory)
        {
            Invariant.IsNotNull(invokerFactory, "invokerFactory");

            this.allowNonpublic = allowNonpublic;
            this.invokerFactory = invokerFactory;
        }

        public IEnumerable<Action<IServiceResolver, object>> GetInvokers(Type type, IContainer container)
        {
            Invariant.IsNotNull(type, "type");
            Invariant.IsNotNull(container, "container");

            // The cache key is only the type handle, so the container does not form part of the
            // key.
            return GetOrCreate(type.TypeHandle, () => Create(type, container));
        }

        private static bool IsKnownOrCreatablePropertyType(PropertyInfo property, IServiceRegistrar container)
        {
            var name = property.GetServiceName();
            var propertyType = property.PropertyType;

            // A property with a service name is checked under that name, and one without is
            // checked by type alone; Container.IsRegistered also searches parent containers.
            bool isKnown = (name.IsEmpty() && container.IsRegistered(propertyType)) || (!name.IsEmpty() && container.IsRegistered(propertyType, name));
            if (!isKnown)
            {
                Type enumerableElementType = propertyType.TryGetEnumerableElementType();
                // For example, a property of type IEnumerable<IFoo> qualifies when IFoo is
                // registered or creatable, even if the collection type itself is neither.
                isKnown = enumerableElementType != null && (container.IsRegistered(enumerableElementType) || enumerableElementType.CanCreate());
            }

            if (!isKnown)
            {
                isKnown = propertyType.CanCreate();
            }
            
            return isKnown;
        }

        private IEnumerable<Action<IServiceResolver, object>> Create(System.Reflection.IReflect type, IContainer container)
        {
            var bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty;

            if (this.allowNonpublic)
            {
                bindingFlags |= BindingFlags.NonPublic;
            }

            // OrderBy is a stable sort, so properties with equal order keep the order reflection
            // returns. ToList runs the query at once, so the stored list does not query again.
            return type
                .GetProperties(bindingFlags)
                .Where(property => 
                    property.HasSet() && !property.IsDefined(KnownTypes.IgnoreInjectionAttributeType, inherit: true) && IsKnownOrCreatablePropertyType(property, container))
                .Select(property => new
                {
                    Order = property.GetExecutionOrder(),
                    Property = property
                })

                .OrderBy(info => info.Order)
                .Select(info => info.Property)
                .Select(property => this.invokerFactory.Create(property, container))
                .ToList();
        }
    }
}
