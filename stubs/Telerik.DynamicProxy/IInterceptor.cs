// Stand-in for the proxy library's interceptor contract, which is not in this repository.
namespace Telerik.DynamicProxy.Abstraction
{
    /// <summary>
    /// Called for every intercepted method of a proxy.
    /// </summary>
    public interface IInterceptor
    {
        void Intercept(IInvocation invocation);
    }
}
