/*
 * Marks a property for injection with an optional name and order; both are checked by Invariant
 * before storing, and when unset Name stays null and Order zero.
 */
using System;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// Allowed only on properties, at most once on each.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class InjectAttribute : Attribute, INamable, IOrderable
    {
        public InjectAttribute()
        {
        }

        public InjectAttribute(string name)
        {
            Invariant.IsNotBlank(name, "name");
            Name = name;
        }

        public InjectAttribute(int order)
        {
            Invariant.IsNotNegative(order, "order");
            Order = order;
        }

        public InjectAttribute(string name, int order)
        {
            Invariant.IsNotBlank(name, "name");
            Invariant.IsNotNegative(order, "order");
            Name = name;
            Order = order;
        }

        public string Name { get; private set; }

        public int Order { get; private set; }
    }
}
