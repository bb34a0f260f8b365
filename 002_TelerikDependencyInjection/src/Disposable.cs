namespace Telerik.DependencyInjection
{
    using System;

    /// <summary>
    /// Base of the container's disposable parts: disposing runs <see cref="DisposeCore"/> once.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        private bool isDisposed;

        /// <summary>
        /// Releases what the instance holds; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }

            this.isDisposed = true;
            this.DisposeCore();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases what the inheritor holds.
        /// </summary>
        protected abstract void DisposeCore();
    }
}
