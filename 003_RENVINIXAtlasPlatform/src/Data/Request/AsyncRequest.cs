/*
 * Tracks a one-shot asynchronous request and reports its outcome once, through the callback given
 * at construction, together with an opaque user state. OnCompleted and OnError both end in
 * CompleteRequest. CompleteRequest sets the completed flag under a lock and then calls the
 * callback with the exception, which is null on success. AsyncRequestMixin is a concrete subclass
 * that adds nothing.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using System;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal abstract class AsyncRequest : IAsyncRequest
    {
        private readonly Action<Exception, object> onCompleted;
        private readonly object userState;

        private bool completed;
        private readonly object completionLock = new object();

        protected AsyncRequest(Action<Exception, object> onCompleted, object userState)
        {
            this.onCompleted = onCompleted;
            this.userState = userState;
        }

        public bool Completed
        {
            get { lock (this.completionLock) { return this.completed; } }
        }

        public void OnCompleted()
        {
            this.CompleteRequest();
        }

        public void OnError(Exception ex)
        {
            this.CompleteRequest(ex);
        }

        private void CompleteRequest(Exception ex = null)
        {
            lock (this.completionLock)
            {
                // A second completion throws instead of calling back again, and any error passed
                // to that second call is attached as the inner exception.
                if (this.completed)
                    throw new InvalidOperationException("Attempting to flag a completed async request as completed again", ex);
                this.completed = true;
            }
            this.onCompleted(ex, this.userState);
        }
    }

    internal class AsyncRequestMixin : AsyncRequest
    {
        public AsyncRequestMixin(Action<Exception, object> onCompleted, object userState) : base(onCompleted, userState) {}
    }
}
