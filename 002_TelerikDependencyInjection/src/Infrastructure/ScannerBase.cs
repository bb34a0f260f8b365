namespace Telerik.DependencyInjection.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Telerik.DependencyInjection.Abstraction;
    using Telerik.DependencyInjection.Extension;

    /// <summary>
    /// Base of the scanners: holds the assemblies and filters and picks the types that pass them.
    /// </summary>
    public abstract class ScannerBase : IScanner
    {
        protected ScannerBase(IList<Assembly> assemblies, IList<Predicate<Type>> includeFilters, IList<Predicate<Type>> excludeFilters)
        {
            Invariant.IsNotNull(assemblies, "assemblies");
            Invariant.IsNotNull(includeFilters, "includeFilters");
            Invariant.IsNotNull(excludeFilters, "excludeFilters");

            this.Assemblies = assemblies;
            this.IncludeFilters = includeFilters;
            this.ExcludeFilters = excludeFilters;
        }

        public IList<Assembly> Assemblies { get; private set; }

        public IList<Predicate<Type>> IncludeFilters { get; private set; }

        public IList<Predicate<Type>> ExcludeFilters { get; private set; }

        /// <summary>
        /// Gets the rule that a type must pass for the scanner to take it.
        /// </summary>
        protected abstract Func<Type, bool> Filter { get; }

        /// <summary>
        /// Gets the types of the added assemblies that pass <see cref="Filter"/>, match an include
        /// filter when there is any, and match no exclude filter.
        /// </summary>
        protected IEnumerable<Type> FilterTypes()
        {
            var filter = this.Filter;

            return this.Assemblies
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => filter(type)
                    && (this.IncludeFilters.IsEmpty() || this.IncludeFilters.Any(include => include(type)))
                    && !this.ExcludeFilters.Any(exclude => exclude(type)))
                .ToList();
        }
    }
}
