/*
 * Keeps one instance per scope object inside a shared string-keyed dictionary that a subclass
 * supplies through BackingStore, so several scopes can share one store, such as a per-request one,
 * without colliding. Each scope keys its entry with its own GUID, creates the instance on first
 * request, and on dispose disposes and removes only its own entry.
 */
namespace Telerik.DependencyInjection.Abstraction
{
    using System;
    using System.Collections.Generic;
    using Telerik.DependencyInjection.Extension;

    public abstract class BackingStoreBasedScope : Scope
    {
        private readonly string instanceKey = Guid.NewGuid().ToString();

        protected abstract IDictionary<string, object> BackingStore { get; }

        protected override object GetInstanceCore(IContainer container)
        {
            var store = this.BackingStore;

            object instance;
            // A stored null counts as missing, so a factory that returns null is called again on
            // every request.
            if (store.TryGetValue(instanceKey, out instance) == false || instance == null)
            {
                instance = CreateInstance(container);
                store[instanceKey] = instance;
            }

            return instance;
        }

        protected override void DisposeCore()
        {
            var store = this.BackingStore;

            object instance;
            if (store.TryGetValue(instanceKey, out instance) == false)
            {
                return;
            }

            instance.Dispose();
            store.Remove(instanceKey);
        }
    }
}
