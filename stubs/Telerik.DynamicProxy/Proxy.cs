// Stand-in for the proxy library's factory, which is not in this repository: it builds class
// proxies with Castle.Core's DynamicProxy.
namespace Telerik.DynamicProxy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Castle.DynamicProxy;
    using Telerik.DynamicProxy.Abstraction;

    /// <summary>
    /// Creates class proxies whose virtual methods go through the registered interceptors.
    /// </summary>
    public static class Proxy
    {
        private static readonly ProxyGenerator generator = new ProxyGenerator();

        /// <summary>
        /// Creates a proxy of <paramref name="target"/> as <paramref name="configure"/> sets it up.
        /// </summary>
        public static object Create(Type target, Action<ProxySettings> configure)
        {
            var settings = new ProxySettings();
            configure(settings);

            var interceptors = settings.Interceptors.Select(interceptor => (Castle.DynamicProxy.IInterceptor)new InterceptorAdapter(interceptor)).ToArray();

            return generator.CreateClassProxy(target, settings.Arguments, interceptors);
        }

        private sealed class InterceptorAdapter : Castle.DynamicProxy.IInterceptor
        {
            private readonly Abstraction.IInterceptor interceptor;

            public InterceptorAdapter(Abstraction.IInterceptor interceptor)
            {
                this.interceptor = interceptor;
            }

            public void Intercept(Castle.DynamicProxy.IInvocation invocation)
            {
                this.interceptor.Intercept(new Invocation(invocation));
            }
        }

        private sealed class Invocation : Abstraction.IInvocation
        {
            private readonly Castle.DynamicProxy.IInvocation invocation;

            public Invocation(Castle.DynamicProxy.IInvocation invocation)
            {
                this.invocation = invocation;
            }

            public MethodBase Method
            {
                get { return this.invocation.Method; }
            }

            public void Continue()
            {
                this.invocation.Proceed();
            }
        }
    }

    /// <summary>
    /// What a proxy is built with: its interceptors and constructor arguments.
    /// </summary>
    public class ProxySettings
    {
        private readonly List<Abstraction.IInterceptor> interceptors = new List<Abstraction.IInterceptor>();

        internal IEnumerable<Abstraction.IInterceptor> Interceptors
        {
            get { return this.interceptors; }
        }

        internal object[] Arguments { get; private set; } = new object[0];

        /// <summary>
        /// Adds an interceptor that is called for every intercepted method.
        /// </summary>
        public void Register(Abstraction.IInterceptor interceptor)
        {
            this.interceptors.Add(interceptor);
        }

        /// <summary>
        /// Sets the arguments of the target constructor that the proxy calls.
        /// </summary>
        public void CallConstructor(object[] arguments)
        {
            this.Arguments = arguments;
        }
    }
}
