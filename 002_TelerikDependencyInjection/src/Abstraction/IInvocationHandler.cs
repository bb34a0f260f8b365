/*
 * Declares hooks that Interceptor runs before and after the intercepted call.
 */
using Telerik.DynamicProxy.Abstraction;

namespace Telerik.DependencyInjection.Abstraction
{
    public interface IInvocationHandler
    {
        void PreHandle(IInvocation invocation);

        void PostHandle(IInvocation invocation);
    }
}
