namespace Telerik.DependencyInjection
{
    using Telerik.DependencyInjection.Abstraction;

    /// <summary>
    /// Creates a new instance on every request; the default scope.
    /// </summary>
    public class Transient : Scope
    {
        protected override object GetInstanceCore(IContainer container)
        {
            return this.CreateInstance(container);
        }

        /// <summary>
        /// The created instances belong to their callers, so nothing is held to dispose.
        /// </summary>
        protected override void DisposeCore()
        {
        }
    }
}
