/*
 * Declares a method predicate; Interceptor applies its handlers only when every matcher accepts.
 */
using System.Reflection;

namespace Telerik.DependencyInjection.Abstraction
{
    public interface IMatcher
    {
        bool Matching(MethodBase method);
    }
}
