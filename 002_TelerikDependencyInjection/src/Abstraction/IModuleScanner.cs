/*
 * Declares a scanner that exposes its module loader and performs its scan on Scan.
 */
namespace Telerik.DependencyInjection.Abstraction
{
    public interface IModuleScanner : IScanner
    {
        IModuleLoader Loader { get; }

        void Scan();
    }
}
