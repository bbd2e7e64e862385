using System;

namespace RENVINIX.Atlas.Api.Core.System
{
    /// <summary>
    /// A simple disposable implementation that provides a delegate to run upon disposal.
    /// </summary>
    public sealed class DelegateDisposable : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// The dispose call back delegate.
        /// </summary>
        private readonly Action dispose;

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateDisposable"/> class.
        /// </summary>
        /// <param name="dispose">The dispose.</param>
        /// <exception cref="ArgumentNullException">dispose is <c>null</c>.</exception>
        public DelegateDisposable(Action dispose)
        {
            // Null is rejected up front, so Dispose can call the delegate without a null check.
            if (dispose == null)
            {
                throw new ArgumentNullException(nameof(dispose));
            }
            this.dispose = dispose;
        }

        #endregion
        #region Implementation of IDisposable

        /// <summary>
        /// Makes the callback to the defined delegate.
        /// </summary>
        public void Dispose()
        {
            // There is no guard against repeated calls: every Dispose runs the delegate again.
            this.dispose();
        }

        #endregion
    }
}
