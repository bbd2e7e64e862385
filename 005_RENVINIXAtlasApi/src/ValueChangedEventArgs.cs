using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Carries the new value of a changed property, and the old one when the sender knows it.
    /// </summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T newValue)
        {
            this.NewValue = newValue;
        }

        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public T NewValue { get; }

        public T OldValue { get; }
    }
}
