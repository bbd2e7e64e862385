using System;

namespace RENVINIX.Atlas.Api.Core.System
{
    /// <summary>
    /// A base implementation for the IDisposable interface.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        protected bool IsDisposed { get; private set; }

        #endregion
        #region Implementation of IDisposable

        /// <summary>
        /// Releases managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Finalisation is suppressed only after the managed path has run, so the finalizer
            // never repeats the work.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Disposes this instance. By derived classes.
        /// </summary>
        /// <param name="isDisposing"><c>true</c> if the instance is being disposed.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // This flag makes disposal idempotent, whether it comes from Dispose or the finalizer.
            if (this.IsDisposed)
                return; // already disposed

            // The flag is set before the callbacks run, so a callback that re-enters Dispose
            // returns immediately. A callback that throws still leaves the object marked disposed.
            this.IsDisposed = true;
            if (isDisposing)
                this.OnDisposeManagedResources(); // dispose managed resources


            // Runs on both the Dispose and the finalizer paths. Managed cleanup runs only when
            // isDisposing is true.
            this.OnDisposeUnmanagedResources(); // dispose unmanaged resources
        }

        /// <summary>
        /// Called when [dispose managed resources].
        /// </summary>
        protected abstract void OnDisposeManagedResources();

        /// <summary>
        /// Called when [dispose unmanaged resources].
        /// </summary>
        protected virtual void OnDisposeUnmanagedResources()
        {

        }

        /// <summary>
        /// Finalizes an instance of the <see cref="DisposableBase"/> class.
        /// </summary>
        ~DisposableBase()
        {
            // On the finalizer path, managed objects may already be finalised, so only unmanaged
            // cleanup runs.
            this.Dispose(false);
        }

        #endregion
    }
}
