/*
 * Fluent builder for module scanning. It inherits the assembly and type filtering of
 * ScannerBuilderBase and adds Scan, which hands off to the wrapped scanner.
 */
using System.Diagnostics;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection.Syntax
{
    public class ModuleScannerBuilder : ScannerBuilderBase<IModuleScanner, ModuleScannerBuilder>
    {
        public ModuleScannerBuilder(IModuleScanner scanner) 
            : base(scanner)
        { 
        }

        [DebuggerStepThrough]
        public virtual void Scan()
        {
            this.Scanner.Scan();
        }
    }
}
