/*
 * Declares a factory for the three invoker factories: one for constructors, plus the generic
 * member factory for properties and for methods.
 */
using System.Reflection;

namespace Telerik.DependencyInjection.Abstraction
{
    public interface IInvokerFactory
    {
        IConstructorInvokerFactory CreateConstructorInvokerFactory();

        IMemberInvokerFactory<PropertyInfo> CreatePropertyInvokerFactory();

        IMemberInvokerFactory<MethodInfo> CreateMethodInvokerFactory();
    }
}
