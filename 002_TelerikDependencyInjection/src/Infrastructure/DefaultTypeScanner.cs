/*
 * Scans for creatable reference types and runs each one through every mapping convention into a
 * fresh catalog. The catalog then registers the collected mappings in the container, using the
 * caller's mapping action. Unless turned off, the inheritor and implementer conventions are
 * appended before each scan, but only when a convention of exactly that type is not already in the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class DefaultTypeScanner : ScannerBase, ITypeScanner
    {
        /// <summary>
        /// Starts with empty lists and with the default conventions enabled.
        /// </summary>
        public DefaultTypeScanner(IServiceContainer container)
            : this(container, new List<Assembly>(), new List<Predicate<System.Type>>(), new List<Predicate<System.Type>>(), new List<IServiceMappingConvention>(), true)
        {
        }

        protected DefaultTypeScanner(IServiceContainer container, IList<Assembly> assemblies, IList<Predicate<System.Type>> includeFilters, IList<Predicate<System.Type>> excludeFilters, IList<IServiceMappingConvention> mappingConventions, bool appendDefaultConventions)
            : base(assemblies, includeFilters, excludeFilters)
        {
            Invariant.IsNotNull(container, "container");
            Invariant.IsNotNull(mappingConventions, "mappingConventions");

            this.Container = container;
            MappingConventions = mappingConventions;
            AppendDefaultMappingConventions = appendDefaultConventions;
        }

        public IServiceContainer Container { get; private set; }

        public IList<IServiceMappingConvention> MappingConventions { get; private set; }

        /// <summary>
        /// This public setter can change the value after construction; it is read again at the
        /// start of every scan.
        /// </summary>
        public bool AppendDefaultMappingConventions { get; set; }

        protected override Func<System.Type, bool> Filter
        {
            [DebuggerStepThrough]
            get
            {
                return type => type.IsReference() && type.CanCreate();
            }
        }

        public void Scan(Action<Mapping> mapping)
        {
            Invariant.IsNotNull(mapping, "mapping");

            InternalScan(mapping);
        }

        protected virtual void InternalScan(Action<Mapping> mapping)
        {
            // This runs on every scan, but the exact-type check below keeps at most one default
            // convention of each kind, however many scans run.
            if (AppendDefaultMappingConventions)
            {
                AddDefaultMappingConventions();
            }

            var types = FilterTypes();
            // Each scan uses a new catalog, so mappings gathered in earlier scans are not
            // registered again here.
            var catalog = new ServiceMappingCatalog();

            types.Each(type =>
            {
                // Conventions run in list order for every type. Conventions the caller added
                // before the first scan therefore run ahead of the appended defaults.
                MappingConventions.Each(convention => convention.Map(type, catalog));
            });

            catalog.Register(this.Container, mapping);
        }

        private void AddDefaultMappingConventions()
        {
            // The inheritor convention is appended before the implementer convention, which sets
            // their run order.
            this.AddDefaultMappingConvention<DefaultInheritorMappingConvention>();
            this.AddDefaultMappingConvention<DefaultImplementerMappingConvention>();
        }

        private void AddDefaultMappingConvention<TMappingConvention>()
            where TMappingConvention : IServiceMappingConvention, new()
        {
            // The runtime type must match exactly, so a subclass of a default convention does not
            // stop the default one from being added.
            var mappingConvention = MappingConventions.Any(convention => convention.GetType() == typeof(TMappingConvention));

            if (!mappingConvention)
            {
                MappingConventions.Add(new TMappingConvention());
            }
        }
    }
}
