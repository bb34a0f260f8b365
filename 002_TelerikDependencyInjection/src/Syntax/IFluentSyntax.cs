using System;
using System.ComponentModel;

namespace Telerik.DependencyInjection.Syntax
{
    /// <summary>
    /// Provides a base interface for the fluent syntax.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IFluentSyntax
    {
        /// <summary>
        /// Gets the type of the current instance.
        /// </summary>
        /// <returns>A instance of the <see cref="Type"/> that represents the type of the current instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        Type GetType();
    }
}
