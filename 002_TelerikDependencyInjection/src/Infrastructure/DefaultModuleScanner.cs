/*
 * Takes the types returned by the base scanner's FilterTypes and creates each as an IModule with
 * no constructor arguments. The whole set is then passed to the module loader in a single Load
 * call.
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
    public class DefaultModuleScanner : ScannerBase, IModuleScanner
    {
        /// <summary>
        /// Starts with empty assembly, include-filter and exclude-filter lists.
        /// </summary>
        public DefaultModuleScanner(IModuleLoader loader)
            : this(loader, new List<Assembly>(), new List<Predicate<System.Type>>(), new List<Predicate<System.Type>>())
        {
        }

        protected DefaultModuleScanner(IModuleLoader loader, IList<Assembly> assemblies, IList<Predicate<System.Type>> includeFilters, IList<Predicate<System.Type>> excludeFilters)
               : base(assemblies, includeFilters, excludeFilters)
        {
            Invariant.IsNotNull(loader, "loader");

            Loader = loader;
        }

        public IModuleLoader Loader { get; private set; }

        protected override Func<System.Type, bool> Filter
        {
            [DebuggerStepThrough]
            get
            {
                // A candidate must be assignable to the module type, creatable, and have a default
                // constructor, because InternalScan builds every module without arguments.
                return type => KnownTypes.ModuleType.IsAssignableFrom(type) && type.CanCreate() && type.HasDefaultConstructor();
            }
        }

        public void Scan()
        {
            InternalScan();
        }

        /// <summary>
        /// The ToArray call makes every module instance get created before the loader is called.
        /// </summary>
        protected virtual void InternalScan()
        {
            var modules = FilterTypes()
                .Select(type => ObjectFactory.CreateInstance<IModule>(type))
                .ToArray();

            // If no modules are found, the loader is skipped, so Load never receives an empty
            // array.
            if (!modules.IsEmpty())
            {
                Loader.Load(modules);
            }
        }
    }
}
