/*
 * Builds constructor delegates by handing the constructor, named arguments and container to
 * ExpressionFactory, after checking that the constructor and container are not null. It is an
 * alternative IConstructorInvokerFactory to the reflection-based one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class ExpressionBasedConstructorInvokerFactory : IConstructorInvokerFactory
    {
        public Func<IServiceResolver, object> Create(ConstructorInfo constructor, IDictionary<string, object> arguments, IContainer container)
        {
            Invariant.IsNotNull(constructor, "constructor");
            Invariant.IsNotNull(container, "container");

            return ExpressionFactory.CreateConstructorInvoker(constructor, arguments, container);
        }
    }
}
