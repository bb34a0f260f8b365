/*
 * Checks that both arguments are non-null, then leaves building the method invoker, a delegate
 * taking a resolver and a target object, to ExpressionFactory.CreateMethodInvoker.
 */
using System;
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ExpressionBasedMethodInvokerFactory : IMemberInvokerFactory<MethodInfo>
    {
        public Action<IServiceResolver, object> Create(MethodInfo member, IContainer container)
        {
            Invariant.IsNotNull(member, "member");
            Invariant.IsNotNull(container, "container");

            return ExpressionFactory.CreateMethodInvoker(member, container);
        }
    }
}
