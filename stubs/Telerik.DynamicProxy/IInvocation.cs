// Stand-in for the proxy library's invocation contract, which is not in this repository.
namespace Telerik.DynamicProxy.Abstraction
{
    using System.Reflection;

    /// <summary>
    /// One intercepted call.
    /// </summary>
    public interface IInvocation
    {
        /// <summary>
        /// Gets the method that was called.
        /// </summary>
        MethodBase Method { get; }

        /// <summary>
        /// Proceeds to the real method.
        /// </summary>
        void Continue();
    }
}
