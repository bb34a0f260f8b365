/*
 * Declares module loading, either from modules passed directly or through a ModuleScannerBuilder
 * callback, optionally naming the IModuleScanner type to use.
 */
using System;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Syntax;

namespace Telerik.DependencyInjection
{
    public interface IModuleLoader
    {
        void LoadAll(Action<ModuleScannerBuilder> scannerCallback);

        void LoadAll<TScanner>(Action<ModuleScannerBuilder> scannerCallback) where TScanner : IModuleScanner;

        void Load(params IModule[] modules);
    }
}
