using System;
using RENVINIX.Atlas.Api.Core.System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A disposable that tells its listeners once it has been disposed.
    /// </summary>
    public abstract class NotifyingDisposableBase : DisposableBase, INotifyOfDisposal
    {
        public event EventHandler Disposed;

        protected override void Dispose(bool isDisposing)
        {
            var wasDisposed = this.IsDisposed;
            base.Dispose(isDisposing);
            if (!wasDisposed)
            {
                this.Disposed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
