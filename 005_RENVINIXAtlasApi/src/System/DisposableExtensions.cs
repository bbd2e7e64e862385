namespace System
{
    using System.Collections.Generic;

    /// <summary>
    /// Extensions for Disposable objects.
    /// </summary>
    public static class DisposableExtensions
    {
        /// <summary>
        /// Dispose all disposable objects in the list.
        /// </summary>
        /// <param name="disposables">The list of objects to dispose.</param>
        public static void Dispose(this IEnumerable<IDisposable> disposables)
        {
            // A null sequence does nothing, which matches TryDispose on a single object.
            if (disposables == null)
            {
                return;
            }

            foreach (var disposable in disposables)
            {
                // An exception from any Dispose call ends the loop, so the items after it are not
                // disposed.
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Safely call dispose on an object.
        /// </summary>
        /// <param name="disposable">The object to dispose.</param>
        public static void TryDispose(this IDisposable disposable)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
