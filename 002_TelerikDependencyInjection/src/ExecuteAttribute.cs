using System;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// Marks a method that the container runs after it has created the instance and set its
    /// properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ExecuteAttribute : Attribute, IOrderable
    {
        public ExecuteAttribute()
        {
        }

        public ExecuteAttribute(int order)
        {
            // An order, if given, must not be negative; when it is omitted it stays 0.
            Invariant.IsNotNegative(order, "order");
            Order = order;
        }

        public int Order { get; private set; }
    }
}
