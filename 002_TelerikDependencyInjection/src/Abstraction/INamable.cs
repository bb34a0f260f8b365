/*
 * Declares a read-only name; InjectAttribute implements it and leaves it null when unnamed.
 */
namespace Telerik.DependencyInjection.Abstraction
{
    public interface INamable
    {
        string Name { get; }
    }
}
