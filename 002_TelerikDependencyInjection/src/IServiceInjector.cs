using Telerik.DependencyInjection.Syntax;

namespace Telerik.DependencyInjection
{
    /// <summary>
    /// Provides functionality for dependency injection.
    /// </summary>
    public interface IServiceInjector : IFluentSyntax
    {
        /// <summary>
        /// <para>
        /// Injects the specified instance.
        /// </para>
        /// </summary>
        /// <param name="instance">
        ///     <para>The instance.</para>
        /// </param>
        void Inject(object instance);
    }
}
