using System;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// Marks the constructor that the container takes before any other.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    public class UseAttribute : Attribute
    {
    }
}
