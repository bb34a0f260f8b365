/*
 * Base for fluent scanner configuration. Each method records assemblies or type filters on the
 * wrapped scanner's collections, then returns the builder as TScannerBuilder so that calls can
 * chain. The self-referencing constraint is what makes "this as TScannerBuilder" succeed; a
 * subclass that names another type would get null back. Type filters are stored as predicates. The
 * string overloads load assemblies or look up types by name, then forward to the typed overloads.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Telerik.DependencyInjection.Extension;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection.Syntax
{
    public abstract class ScannerBuilderBase<TScanner, TScannerBuilder> : IFluentSyntax
        where TScanner : IScanner
        where TScannerBuilder : ScannerBuilderBase<TScanner, TScannerBuilder>
    {
        protected ScannerBuilderBase(TScanner scanner)
        {
            Invariant.IsNotNull(scanner, "scanner");

            this.Scanner = scanner;
        }

        protected TScanner Scanner { get; private set; }

        [DebuggerStepThrough]
        public virtual TScannerBuilder Add(params Assembly[] assemblies)
        {
            Invariant.IsNotNull(assemblies, "assemblies");

            if (!assemblies.IsEmpty())
            {
                // Assemblies already present are skipped. Because the filter is evaluated lazily
                // as each assembly is added, a duplicate within the same call is skipped as well.
                foreach (var assembly in assemblies.Where(assembly => !this.Scanner.Assemblies.Contains(assembly)))
                {
                    this.Scanner.Assemblies.Add(assembly);
                }
            }

            return this as TScannerBuilder;
        }

        [DebuggerStepThrough]
        public TScannerBuilder Add(params string[] assemblyNames)
        {
            Invariant.IsNotNull(assemblyNames, "assemblyNames");

            if (!assemblyNames.IsEmpty())
            {
                // ToArray loads every name before any is added, so if Assembly.Load throws, no
                // assembly from this call is recorded.
                this.Add(assemblyNames.Select(name => Assembly.Load(name)).ToArray());
            }

            return this as TScannerBuilder;
        }

        [DebuggerStepThrough]
        public virtual TScannerBuilder Include(params Type[] types)
        {
            Invariant.IsNotNull(types, "types");

            if (!types.IsEmpty())
            {
                // Each type becomes its own exact-match predicate, so subclasses and implementers
                // of that type do not match.
                types.Each(type => this.Scanner.IncludeFilters.Add(scannedType => scannedType == type));
            }

            return this as TScannerBuilder;
        }

        [DebuggerStepThrough]
        public TScannerBuilder Include(params string[] typeNames)
        {
            Invariant.IsNotNull(typeNames, "typeNames");

            if (!typeNames.IsEmpty())
            {
                // Type.GetType returns null for a name it cannot resolve. Types outside the
                // calling assembly and mscorlib need assembly-qualified names.
                this.Include(typeNames.Select(name => Type.GetType(name)).ToArray());
            }

            return this as TScannerBuilder;
        }

        [DebuggerStepThrough]
        public virtual TScannerBuilder Include(Predicate<Type> filter)
        {
            Invariant.IsNotNull(filter, "filter");

            // The predicate is added as given, and the scanner decides how the include and exclude
            // filters combine.
            this.Scanner.IncludeFilters.Add(filter);
            return this as TScannerBuilder;
        }

        [DebuggerStepThrough]
        public virtual TScannerBuilder Exclude(params Type[] types)
        {
            Invariant.IsNotNull(types, "types");

            if (!types.IsEmpty())
            {
                // As with Include, each type adds its own exact-match predicate, here to the
                // exclude filters.
                types.Each(type => this.Scanner.ExcludeFilters.Add(scannedType => scannedType == type));
            }

            return this as TScannerBuilder;
        }

        [DebuggerStepThrough]
        public TScannerBuilder Exclude(params string[] typeNames)
        {
            Invariant.IsNotNull(typeNames, "typeNames");

            if (!typeNames.IsEmpty())
            {
                this.Exclude(typeNames.Select(name => Type.GetType(name)).ToArray());
            }

            return this as TScannerBuilder;
        }

        [DebuggerStepThrough]
        public virtual TScannerBuilder Exclude(Predicate<Type> filter)
        {
            Invariant.IsNotNull(filter, "filter");

            this.Scanner.ExcludeFilters.Add(filter);
            return this as TScannerBuilder;
        }

        /// <summary>
        /// The explicit interface member forwards to Object.GetType and returns the runtime builder
        /// type.
        /// </summary>
        Type IFluentSyntax.GetType()
        {
            return this.GetType();
        }
    }
}
