/*
 * Picks expression-based or reflection-based invoker factories for constructors, properties and
 * methods, based on a flag fixed at construction. Every call returns a new factory instance.
 */
using System.Reflection;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection.Infrastructure
{
    public class InvokerFactory : IInvokerFactory
    {
        /// <summary>
        /// When true, the expression-based factories are returned; otherwise the reflection-based
        /// ones.
        /// </summary>
        private readonly bool supportsExpression;

        public InvokerFactory(bool supportsExpression)
        {
            this.supportsExpression = supportsExpression;
        }

        public IConstructorInvokerFactory CreateConstructorInvokerFactory()
        {
            return Create<ExpressionBasedConstructorInvokerFactory, ReflectionBasedConstructorInvokerFactory, IConstructorInvokerFactory>();
        }

        public IMemberInvokerFactory<PropertyInfo> CreatePropertyInvokerFactory()
        {
            return Create<ExpressionBasedPropertyInvokerFactory, ReflectionBasedPropertyInvokerFactory, IMemberInvokerFactory<PropertyInfo>>();
        }

        public IMemberInvokerFactory<MethodInfo> CreateMethodInvokerFactory()
        {
            return Create<ExpressionBasedMethodInvokerFactory, ReflectionBasedMethodInvokerFactory, IMemberInvokerFactory<MethodInfo>>();
        }

        private TResult Create<T1, T2, TResult>()
            where T1 : TResult, new()
            where T2 : TResult, new()
            where TResult : class
        {
            // T1 is the expression-based type and T2 the reflection-based one. Both are
            // constrained to TResult, so the as conversions always produce a non-null value.
            return supportsExpression ? new T1() as TResult : new T2() as TResult;
        }
    }
}
