/*
 * Adds collection helpers: AddRange hands the target's Add to Each over the source items,
 * IsNullOrEmpty treats null as empty, and IsEmpty compares Count with zero.
 */
using System.Collections.Generic;

namespace Telerik.DependencyInjection.Extension
{
    internal static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> instance, IEnumerable<T> collection)
        {
            collection.Each(instance.Add);
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> instance)
        {
            return instance == null || instance.IsEmpty();
        }

        public static bool IsEmpty<T>(this ICollection<T> instance)
        {
            return instance.Count == 0;
        }
    }
}
