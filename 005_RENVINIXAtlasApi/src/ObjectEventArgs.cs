using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Carries the object an event is about.
    /// </summary>
    public class ObjectEventArgs<T> : EventArgs
    {
        public ObjectEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; }
    }
}
