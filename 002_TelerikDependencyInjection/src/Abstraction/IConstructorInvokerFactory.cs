/*
 * Declares a factory that turns a constructor, named arguments and a container into a delegate
 * building an object from a resolver.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Telerik.DependencyInjection.Abstraction
{
    public interface IConstructorInvokerFactory
    {
        Func<IServiceResolver, object> Create(ConstructorInfo constructor, IDictionary<string, object> arguments, IContainer container);
    }
}
