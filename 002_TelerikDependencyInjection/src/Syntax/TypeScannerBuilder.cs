namespace Telerik.DependencyInjection.Syntax
{
    using System;
    using Telerik.DependencyInjection.Abstraction;

    /// <summary>
    /// The fluent syntax over an <see cref="ITypeScanner"/> that RegisterAll hands to its callback.
    /// </summary>
    public class TypeScannerBuilder : ScannerBuilderBase<ITypeScanner, TypeScannerBuilder>
    {
        public TypeScannerBuilder(ITypeScanner scanner)
            : base(scanner)
        {
        }

        /// <summary>
        /// Scans the added assemblies and shows each mapping found to the callback before it is
        /// registered.
        /// </summary>
        /// <param name="mappingCallback">The callback that may change or ignore each mapping.</param>
        public virtual void Scan(Action<MappingBuilder> mappingCallback)
        {
            Invariant.IsNotNull(mappingCallback, "mappingCallback");

            this.Scanner.Scan(mapping => mappingCallback(new MappingBuilder(mapping)));
        }
    }
}
