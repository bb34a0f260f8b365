/*
 * Declares a factory that turns a member into an action applied to an instance with a resolver.
 */
using System;
using System.Reflection;

namespace Telerik.DependencyInjection.Abstraction
{
    public interface IMemberInvokerFactory<TMember> where TMember : MemberInfo
    {
        Action<IServiceResolver, object> Create(TMember member, IContainer container);
    }
}
