/*
 * Lets code that knows an element type only as a runtime Type cast a non-generic sequence and
 * materialize it as an array or list. Every call goes through InvokeMethod, which asks
 * EnumerableMethodFactory for the named method closed over that element type and invokes it
 * statically with the sequence as its only argument.
 */
namespace Telerik.DependencyInjection.Extension
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Telerik.DependencyInjection.Infrastructure;

    internal static class EnumerableExtensions
    {
        public static void Each<T>(this IEnumerable<T> instance, Action<T> action)
        {
            foreach (var item in instance)
            {
                action(item);
            }
        }

        public static IEnumerable AsEnumerable(this IEnumerable instance, Type elementType)
        {
            return instance.InvokeMethod("Cast", elementType) as IEnumerable;
        }

        public static object ToArray(this IEnumerable instance, Type elementType)
        {
            // Casts first so the materializing method receives a sequence typed to elementType;
            // the result is returned as object because its type is known only at run time.
            return instance.AsEnumerable(elementType).InvokeMethod("ToArray", elementType);
        }

        public static object ToList(this IEnumerable instance, Type elementType)
        {
            return instance.AsEnumerable(elementType).InvokeMethod("ToList", elementType);
        }

        private static object InvokeMethod(this IEnumerable instance, string methodName, Type elementType)
        {
            var method = EnumerableMethodFactory.Create(methodName, elementType);

            return method.Invoke(null, new[] { instance });
        }
    }
}
