namespace Telerik.DependencyInjection.Extension
{
    using System.Linq;
    using System.Reflection;
    using Telerik.DependencyInjection.Abstraction;

    internal static class CustomAttributeProviderExtensions
    {
        /// <summary>
        /// Gets the service name that a parameter's <see cref="ResolveWithAttribute"/> or a
        /// property's <see cref="InjectAttribute"/> gives, or null when there is none.
        /// </summary>
        public static string GetServiceName(this ICustomAttributeProvider instance)
        {
            var namable = instance.GetCustomAttributes(true).OfType<INamable>().FirstOrDefault();

            return namable == null ? null : namable.Name;
        }

        /// <summary>
        /// Gets the order that a property's <see cref="InjectAttribute"/> or a method's
        /// <see cref="ExecuteAttribute"/> gives, or 0 when there is none.
        /// </summary>
        public static int GetExecutionOrder(this ICustomAttributeProvider instance)
        {
            var orderable = instance.GetCustomAttributes(true).OfType<IOrderable>().FirstOrDefault();

            return orderable == null ? 0 : orderable.Order;
        }
    }
}
