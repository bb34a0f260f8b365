/*
 * A marker attribute with no data, allowed once per property.
 */
using System;

namespace Telerik.DependencyInjection
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IgnoreInjectionAttribute : Attribute
    {
    }
}
