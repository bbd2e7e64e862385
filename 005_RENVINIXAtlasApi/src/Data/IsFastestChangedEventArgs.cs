/*
 * Event data carrying one boolean, IsFastest, fixed at construction.
 */
using System;
using System.Reactive.Disposables;

namespace RENVINIX.Atlas.Api.Data
{
    public class IsFastestChangedEventArgs : EventArgs
    {
        public IsFastestChangedEventArgs(bool isFastest)
        {
            this.IsFastest = isFastest;
        }

        public bool IsFastest { get; private set; }
    }
}
