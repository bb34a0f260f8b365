using System;
using System.Collections.Generic;
using System.Reflection;

namespace Telerik.DependencyInjection.Abstraction
{
    /// <summary>
    /// Provides a set of methods for scanning and registering assemblies.
    /// </summary>
    public interface IScanner
    {
        /// <summary>
        /// Gets a list of assemblies included in the operation.
        /// </summary>
        IList<Assembly> Assemblies { get; }

        /// <summary>
        /// Gets a list of filters which can include types in the operation.
        /// </summary>
        IList<Predicate<Type>> IncludeFilters { get; }

        /// <summary>
        /// Gets a list of filters which can exclude types from the operation.
        /// </summary>
        IList<Predicate<Type>> ExcludeFilters { get; }
    }
}
