/*
 * Declares a disposable source of construction delegates, looked up by type, named arguments and
 * container.
 */
using System;
using System.Collections.Generic;

namespace Telerik.DependencyInjection.Abstraction
{
    public interface IConstructorInvokerManager : IDisposable
    {
        Func<IServiceResolver, object> GetInvoker(Type type, IDictionary<string, object> arguments, IContainer container);
    }
}
