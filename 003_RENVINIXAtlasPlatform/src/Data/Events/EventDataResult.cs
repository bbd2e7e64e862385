/*
 * Acts as a reusable result buffer. Data is an array of MaxLength slots of which the first Length
 * are in use; Release marks the item released and raises Released, and Reset empties it and clears
 * the flag so it can be reused.
 */
using System;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Events;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Events
{
    class EventDataResult : IEventDataResult
    {
        public EventDataResult(int maxItems)
        {
            this.Alloc(maxItems);
        }

        public void Realloc(int maxLength)
        {
            this.Alloc(maxLength);
        }

        #region IEventDataResult Members

        public IEventData[] Data { get; private set; }

        public bool IsReleased { get; set; }

        public int Length { get; set; }

        public int MaxLength { get; set; }

        public IEventDataRequest Request { get; set; }

        public CompositeSessionKey CompositeSessionKey { get; set; }

        public void Release()
        {
            // Repeat calls do nothing, so Released fires at most once until Reset clears
            // IsReleased.
            if (this.IsReleased)
            {
                return;
            }

            this.IsReleased = true;

            if (this.Released != null)
            {
                this.Released(this, EventArgs.Empty);
            }
        }

        #endregion

        #region ICacheableItem Members

        public event EventHandler<EventArgs> Released;

        public void Reset()
        {
            this.Clear();
            this.IsReleased = false;
        }

        #endregion

        #region Misc Methods

        public void Clear()
        {
            this.Length = 0;
            this.Request = null;
        }

        private void Alloc(int maxLength)
        {
            // The current array is kept when it already holds at least the requested size, so
            // Realloc never shrinks it; growing allocates a fresh empty array and drops the
            // earlier entries.
            if (MaxLength >= maxLength && this.Data != null)
            {
                return;
            }
            this.MaxLength = maxLength;
            this.Data = new IEventData[maxLength];
        }

        #endregion
    }
}
