using System;
using RENVINIX.Atlas.Api.Core.System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A <see cref="DisposableBase"/> that tells listeners when it has been disposed, so an owner
    /// can release what it holds for the instance.
    /// </summary>
    public abstract class NotifyingDisposableBase : DisposableBase, INotifyOfDisposal
    {
        /// <summary>
        /// Occurs once, after the managed resources have been disposed.
        /// </summary>
        public event EventHandler Disposed;

        protected override void Dispose(bool isDisposing)
        {
            var wasDisposed = this.IsDisposed;
            base.Dispose(isDisposing);

            if (isDisposing && !wasDisposed)
            {
                this.Disposed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
