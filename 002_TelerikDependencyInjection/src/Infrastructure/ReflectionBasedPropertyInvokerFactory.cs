/*
 * Builds a delegate that sets one property of an existing object from the resolver it is given,
 * choosing the value source once when built. The source is a named or unnamed registration of the
 * property type, all registrations of its element type for collection properties, or a resolve of
 * a creatable type. When none applies it throws ArgumentException, so callers get a delegate or an
 * exception, never null.
 */
using System;
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ReflectionBasedPropertyInvokerFactory : IMemberInvokerFactory<PropertyInfo>
    {
        public Action<IServiceResolver, object> Create(PropertyInfo member, IContainer container)
        {
            Invariant.IsNotNull(member, "member");
            Invariant.IsNotNull(container, "container");

            Action<IServiceResolver, object> invoker = null;
            var propertyType = member.PropertyType;
            var name = member.GetServiceName();
            // The delegate's resolver argument supplies the values, while the container passed
            // here only answers registration checks.
            Action<object, object> setValue = (target, value) => member.SetValue(target, value, null);

            if (name.IsEmpty() && container.IsRegistered(propertyType))
            {
                invoker = (c, o) => setValue(o, c.Resolve(propertyType));
            }
            else if (!name.IsEmpty() && container.IsRegistered(propertyType, name))
            {
                invoker = (c, o) => setValue(o, c.Resolve(propertyType, name));
            }
            else
            {
                var elementType = propertyType.TryGetEnumerableElementType();
                if (elementType != null)
                {
                    // Only a registered element type is accepted here, so an element type that is
                    // merely creatable leaves the property without an invoker and leads to the
                    // exception below.
                    if (container.IsRegistered(elementType))
                    {
                        invoker = (c, o) => setValue(o, c.ResolveAll(elementType).AsEnumerable(elementType));

                        if (propertyType.IsArray)
                        {
                            invoker = (c, o) => setValue(o, c.ResolveAll(elementType).ToArray(elementType));
                        }
                        else if (propertyType.IsGenericListOrCollection(elementType))
                        {
                            invoker = (c, o) => setValue(o, c.ResolveAll(elementType).ToList(elementType));
                        }
                    }
                }
                else if (propertyType.CanCreate())
                {
                    invoker = (c, o) => setValue(o, c.Resolve(propertyType));
                }
            }

            if (invoker == null)
            {
                throw new ArgumentException(ExceptionMessageFormatter.FormatProperty(member), "member");
            }

            return invoker;
        }
    }
}
