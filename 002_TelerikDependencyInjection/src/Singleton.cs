/*
 * Scope that creates its instance on the first request and returns that cached object afterwards;
 * a null result isn't cached, so creation repeats. Disposing the scope disposes the cached
 * instance.
 */
namespace Telerik.DependencyInjection
{
    using Telerik.DependencyInjection.Abstraction;
    using Telerik.DependencyInjection.Extension;

    public class Singleton : Scope
    {
        private object instance;

        protected override object GetInstanceCore(IContainer container)
        {
            return this.instance ?? (this.instance = this.CreateInstance(container));
        }

        protected override void DisposeCore()
        {
            this.instance.Dispose();
        }
    }
}
