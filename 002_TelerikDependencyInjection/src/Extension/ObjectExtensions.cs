/*
 * Small object helpers: a dispose call that does nothing for null or non-disposable objects, and a
 * conversion of an object's readable public properties into a name-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Telerik.DependencyInjection.Extension
{
    internal static class ObjectExtensions
    {
        [DebuggerStepThrough]
        public static void Dispose(this object instance)
        {
            var disposable = instance as IDisposable;

            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        [DebuggerStepThrough]
        public static IDictionary<string, object> ToDictionary(this object instance)
        {
            // For example, new { Name = "a", Count = 2 } yields Name mapped to "a" and Count
            // mapped to 2.
            return instance.GetType().GetProperties()
                .Where(property => property.HasGet())
                .ToDictionary(property => property.Name, property => property.GetValue(instance, null));
        }
    }
}
