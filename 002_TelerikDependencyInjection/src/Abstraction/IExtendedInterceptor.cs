/*
 * Extends the proxy interceptor contract with editable matcher and handler collections;
 * Interceptor below implements it.
 */
using System.Collections.Generic;
using Telerik.DynamicProxy.Abstraction;

namespace Telerik.DependencyInjection.Abstraction
{
    public interface IExtendedInterceptor : IInterceptor
    {
        ICollection<IMatcher> Matchers { get; }

        ICollection<IInvocationHandler> Handlers { get; }
    }
}
