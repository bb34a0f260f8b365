/*
 * Enters a ReaderWriterLockSlim lock and returns a disposable whose Dispose exits the same lock
 * mode. This lets callers hold a read, upgradeable-read or write lock for the length of a using
 * block.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Telerik.DependencyInjection.Extension
{
    internal static class ReaderWriterLockSlimExtensions
    {
        [DebuggerStepThrough]
        public static IDisposable ReadAndMayBeWrite(this ReaderWriterLockSlim instance)
        {
            // The lock is entered before the handle is created, so if entering throws, no handle
            // is returned and nothing is exited later.
            instance.EnterUpgradeableReadLock();

            return new SynchronizedCodeBlock(() => instance.ExitUpgradeableReadLock());
        }

        [DebuggerStepThrough]
        public static IDisposable Read(this ReaderWriterLockSlim instance)
        {
            instance.EnterReadLock();

            return new SynchronizedCodeBlock(() => instance.ExitReadLock());
        }

        [DebuggerStepThrough]
        public static IDisposable Write(this ReaderWriterLockSlim instance)
        {
            instance.EnterWriteLock();

            return new SynchronizedCodeBlock(() => instance.ExitWriteLock());
        }

        /// <summary>
        /// Each Dispose call runs the stored exit action again, so each handle must be disposed
        /// exactly once to keep enters and exits balanced.
        /// </summary>
        private sealed class SynchronizedCodeBlock : IDisposable
        {
            private readonly Action action;

            [DebuggerStepThrough]
            public SynchronizedCodeBlock(Action action)
            {
                this.action = action;
            }

            [DebuggerStepThrough]
            public void Dispose()
            {
                action();
            }
        }
    }
}
