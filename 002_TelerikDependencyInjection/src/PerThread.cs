/*
 * A scope whose dictionary is thread-static, so each thread gets its own, created lazily on first
 * access and shared by every PerThread instance on that thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Telerik.DependencyInjection.Abstraction;

namespace Telerik.DependencyInjection
{
    public class PerThread : BackingStoreBasedScope
    {
        /// <summary>
        /// A field initializer would run on only one thread, so the getter creates the dictionary
        /// lazily with ??.
        /// </summary>
        [ThreadStatic]
        private static IDictionary<string, object> backingStore;

        protected override IDictionary<string, object> BackingStore
        {
            [DebuggerStepThrough]
            get { return backingStore ?? (backingStore = new Dictionary<string, object>()); }
        }
    }
}
