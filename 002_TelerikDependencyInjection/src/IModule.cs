namespace Telerik.DependencyInjection
{
    /// <summary>
    /// Provides functionality for managing modular service installation.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Receives the container so the module can register its services.
        /// </summary>
        void Load(IServiceContainer container);
    }
}
