/*
 * Generic holder that wraps each of its two constructor arguments in a nested generic class
 * exposing it through a read-only property.
 */
namespace Telerik.JustTrace.DemoProfilee
{
    public class MainType<A, B>
    {
        public class NestedClass<T>
        {
            public NestedClass(T value)
            {
                this.Value = value;
            }

            public T Value { get; private set; }
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        public readonly MainType<A, B>.NestedClass<A> vA;
        public readonly MainType<A, B>.NestedClass<B> vB;
        public MainType(A a, B b)
        {
            this.vA = new MainType<A, B>.NestedClass<A>(a);
            this.vB = new MainType<A, B>.NestedClass<B>(b);
        }
    }
}
