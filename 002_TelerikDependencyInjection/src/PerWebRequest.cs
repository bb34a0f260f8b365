/*
 * Scope whose instances live for one web request: every PerWebRequest scope uses a single
 * dictionary kept in HttpContext.Current.Items under the class's full name, and the base class
 * separates their entries by each scope's own key. The dictionary is created on first access in a
 * request, so each request starts empty.
 */
namespace Telerik.DependencyInjection
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Web;
    using Telerik.DependencyInjection.Abstraction;

    public class PerWebRequest : BackingStoreBasedScope
    {
        private static readonly string key = typeof(PerWebRequest).FullName;

        private static readonly Func<IDictionary> storage = () => HttpContext.Current.Items;

        public static IDictionary<string, object> StaticBackingStore
        {
            get
            {
                var store = storage.Invoke();
                IDictionary<string, object> backingStore = null;

                if (store.Contains(key))
                {
                    backingStore = store[key] as IDictionary<string, object>;
                }

                // Also covers a slot that holds some other type, which is overwritten with a new
                // dictionary.
                if (backingStore == null)
                {
                    backingStore = new Dictionary<string, object>();
                    store[key] = backingStore;
                }

                return backingStore;
            }
        }

        protected override IDictionary<string, object> BackingStore
        {
            get { return StaticBackingStore; }
        }
    }
}
