/*
 * A scope that forwards its factory, callbacks, instance lookup and disposal to an inner scope,
 * which a replaceable static factory creates once per instance. By default the inner scope keeps
 * instances in the current HTTP request's store while a request is active and in thread-local
 * storage otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection
{
    public class Hybrid : Disposable, IScope
    {
        private readonly IScope internalScope;

        public Hybrid()
        {
            // The default inner scope picks its storage on every call, so an instance made
            // outside a request still keeps one instance per request inside requests.
            internalScope = CreateInternalScopeFactory();
        }

        /// <summary>
        /// Static and shared by every Hybrid. Each constructor calls it once, so replacing it only
        /// affects instances created afterwards.
        /// </summary>
        public static Func<IScope> CreateInternalScopeFactory
        {
            [DebuggerStepThrough]
            get { return createInternalScope; }
            [DebuggerStepThrough]
            set { createInternalScope = value; }
        }

        public Func<IServiceResolver, object> Factory
        {
            [DebuggerStepThrough]
            get { return internalScope.Factory; }
            [DebuggerStepThrough]
            set { internalScope.Factory = value; }
        }

        public Action<IContainer, object> CreateCallback
        {
            [DebuggerStepThrough]
            get { return internalScope.CreateCallback; }
            [DebuggerStepThrough]
            set { internalScope.CreateCallback = value; }
        }

        public Action<IContainer, object> ActivateCallback
        {
            [DebuggerStepThrough]
            get { return internalScope.ActivateCallback; }
            [DebuggerStepThrough]
            set { internalScope.ActivateCallback = value; }
        }

        public object GetInstance(IContainer container)
        {
            return internalScope.GetInstance(container);
        }

        /// <summary>
        /// The inner scope is created and owned by this instance, so it is disposed together with
        /// it.
        /// </summary>
        protected override void DisposeCore()
        {
            internalScope.Dispose();
        }

        /// <summary>
        /// The default factory builds a fresh PerThreadOrWebRequest for each Hybrid. All of them
        /// share the same thread-static or request storage.
        /// </summary>
        private static Func<IScope> createInternalScope = () => new PerThreadOrWebRequest();

        /// <summary>
        /// Uses the current request's storage inside an HTTP request and the thread's otherwise.
        /// </summary>
        private class PerThreadOrWebRequest : PerThread
        {
            protected override IDictionary<string, object> BackingStore
            {
                // Inside a request, every instance uses PerWebRequest.StaticBackingStore. Outside
                // one, the base class supplies the calling thread's own dictionary.
                get { return (HttpContext.Current == null) ? base.BackingStore : PerWebRequest.StaticBackingStore; }
            }
        }
    }
}
