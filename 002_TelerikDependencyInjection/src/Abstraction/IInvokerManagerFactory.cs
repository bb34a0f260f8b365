/*
 * Declares a factory for one constructor invoker manager and two member invoker managers, for
 * properties and methods.
 */
namespace Telerik.DependencyInjection.Abstraction
{
    public interface IInvokerManagerFactory
    {
        IConstructorInvokerManager CreateConstructorInvokerManager();

        IMemberInvokerManager CreatePropertyInvokerManager();

        IMemberInvokerManager CreateMethodInvokerManager();
    }
}
