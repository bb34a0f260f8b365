/*
 * Checks that both arguments are non-null, then leaves building the property invoker, a delegate
 * taking a resolver and a target object, to ExpressionFactory.CreatePropertyInvoker.
 */
using System;
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ExpressionBasedPropertyInvokerFactory : IMemberInvokerFactory<PropertyInfo>
    {
        public Action<IServiceResolver, object> Create(PropertyInfo member, IContainer container)
        {
            // A null member is reported under the parameter name "property".
            Invariant.IsNotNull(member, "property");
            Invariant.IsNotNull(container, "container");

            return ExpressionFactory.CreatePropertyInvoker(member, container);
        }
    }
}
