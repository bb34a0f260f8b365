/*
 * Treat a property as gettable or settable only when it has that accessor and takes no index
 * parameters, so an indexer such as this[int i] never qualifies.
 */
namespace Telerik.DependencyInjection.Extension
{
    using System.Reflection;

    internal static class PropertyInfoExtensions
    {
        public static bool HasGet(this PropertyInfo instance)
        {
            return instance.CanRead && instance.GetIndexParameters().IsEmpty();
        }

        public static bool HasSet(this PropertyInfo instance)
        {
            return instance.CanWrite && instance.GetIndexParameters().IsEmpty();
        }
    }
}
