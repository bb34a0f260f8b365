/*
 * Declares a disposable source of member-invoking actions for a given type and container.
 */
using System;
using System.Collections.Generic;

namespace Telerik.DependencyInjection.Abstraction
{
    public interface IMemberInvokerManager : IDisposable
    {
        IEnumerable<Action<IServiceResolver, object>> GetInvokers(Type type, IContainer container);
    }
}
