/*
 * Caches the generic Cast, ToArray and ToList method definitions of the known enumerable type by
 * name. On request, it closes one of them over a given element type.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace Telerik.DependencyInjection.Infrastructure
{
    internal static class EnumerableMethodFactory
    {
        /// <summary>
        /// Built once by the static initializer and only read after that.
        /// </summary>
        private static readonly IDictionary<string, MethodInfo> methods = BuildMethods();

        [DebuggerStepThrough]
        public static MethodInfo Create(string methodName, System.Type elementType)
        {
            // An unknown name throws KeyNotFoundException. For example, Create("ToList",
            // typeof(int)) returns the cached ToList definition closed as ToList<int>.
            return methods[methodName].MakeGenericMethod(elementType);
        }

        [DebuggerStepThrough]
        private static IDictionary<string, MethodInfo> BuildMethods()
        {
            // Each method is looked up by name and binding flags alone, with no parameter types.
            return new Dictionary<string, MethodInfo>
            {
                { "Cast", KnownTypes.EnumerableType.GetMethod("Cast", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod) },
                { "ToArray", KnownTypes.EnumerableType.GetMethod("ToArray", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod) },
                { "ToList", KnownTypes.EnumerableType.GetMethod("ToList", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod) }
            };
        }
    }
}
