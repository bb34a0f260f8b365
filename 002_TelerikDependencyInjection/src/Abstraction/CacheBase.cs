/*
 * Keeps a dictionary guarded by a reader-writer lock, so derived caches can look up or lazily
 * build values per key from several threads. Lookups take the read side, GetOrCreate builds a
 * missing value under the write side, and disposal disposes every cached value that implements
 * IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Telerik.DependencyInjection.Extension;

namespace Telerik.DependencyInjection.Abstraction
{
    public abstract class CacheBase<TKey, TValue> : Disposable
    {
        protected CacheBase()
            : this(null)
        {
        }

        /// <summary>
        /// A null comparer makes the dictionary use the default equality comparer for TKey.
        /// </summary>
        protected CacheBase(IEqualityComparer<TKey> comparer)
        {
            this.Cache = new Dictionary<TKey, TValue>(comparer);
            this.SyncLock = new ReaderWriterLockSlim();
        }

        protected IDictionary<TKey, TValue> Cache { get; private set; }

        protected ReaderWriterLockSlim SyncLock { get; private set; }

        public bool ContainsKey(TKey key)
        {
            bool containsKey;

            using (this.SyncLock.Read())
            {
                containsKey = this.Cache.ContainsKey(key);
            }

            return containsKey;
        }

        protected override void DisposeCore()
        {
            using (this.SyncLock.Write())
            {
                // Each value goes through the object Dispose extension, which skips values that
                // are not IDisposable, such as the bool entries of the attribute caches in Scope.
                this.Cache.Values.Each(value => value.Dispose());
                this.Cache.Clear();
            }

            this.SyncLock.Dispose();
        }

        protected TValue GetOrCreate(TKey key, Func<TValue> factory)
        {
            TValue value;

            using (this.SyncLock.ReadAndMayBeWrite())
            {
                if (!this.Cache.TryGetValue(key, out value))
                {
                    using (this.SyncLock.Write())
                    {
                        value = factory();

                        // The recheck keeps Add from throwing on a key that is already present
                        // once the write lock is held.
                        if (!this.Cache.ContainsKey(key))
                        {
                            this.Cache.Add(key, value);
                        }
                    }
                }
            }

            return value;
        }
    }
}
