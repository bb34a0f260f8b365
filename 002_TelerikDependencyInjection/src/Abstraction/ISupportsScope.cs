/*
 * Lets an implementer expose a settable IScope, which supplies service instances per container.
 */
namespace Telerik.DependencyInjection.Abstraction
{
    public interface ISupportsScope
    {
        IScope Scope { get; set; }
    }
}
