/*
 * Declares a read-only integer order; InjectAttribute implements it, with zero when no order is
 * given.
 */
namespace Telerik.DependencyInjection.Abstraction
{
    public interface IOrderable
    {
        int Order { get; }
    }
}
