/*
 * Runs each handler's PreHandle, then the intercepted call through Continue, then each handler's
 * PostHandle, but only when every matcher accepts the invoked method.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Extension;
using Telerik.DynamicProxy.Abstraction;

namespace Telerik.DependencyInjection
{
    public class Interceptor : IExtendedInterceptor
    {
        public Interceptor()
            : this(new List<IMatcher>(), new List<IInvocationHandler>())
        {
        }

        /// <summary>
        /// Protected so subclasses can supply their own collections; both must be non-null.
        /// </summary>
        protected Interceptor(ICollection<IMatcher> matchers, ICollection<IInvocationHandler> handlers)
        {
            Invariant.IsNotNull(matchers, "matchers");
            Invariant.IsNotNull(handlers, "handlers");

            Matchers = matchers;
            Handlers = handlers;
        }

        public ICollection<IMatcher> Matchers { get; private set; }

        public ICollection<IInvocationHandler> Handlers { get; private set; }

        public virtual void Intercept(IInvocation invocation)
        {
            Invariant.IsNotNull(invocation, "invocation");

            // Computed once so PreHandle and PostHandle are applied together or not at all; All is
            // true on an empty list, so with no matchers every method is handled.
            var match = Matchers.All(m => m.Matching(invocation.Method));

            if (match)
                Handlers.Each(handler => handler.PreHandle(invocation));

            // Runs whether or not handlers apply; if it throws, no PostHandle runs.
            invocation.Continue();

            if (match)
                Handlers.Each(handler => handler.PostHandle(invocation));
        }
    }
}
