using System;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// Indicates method parameter should be resolve with a service with specific name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public class ResolveWithAttribute : Attribute, INamable
    {
        /// <summary>
        /// Initializes an instance of <see cref="ResolveWithAttribute"/>.
        /// </summary>
        /// <param name="name">The name of service.</param>
        public ResolveWithAttribute(string name)
        {
            // A null or whitespace-only name is rejected, so a parameter with this attribute
            // always has a resolvable name.
            Invariant.IsNotBlank(name, "name");

            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
