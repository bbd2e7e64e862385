namespace RENVINIX.Atlas.Api
{
    using System;

    /// <summary>
    /// A base class for event args that hold a single boolean value.
    /// </summary>
    public abstract class BooleanEventArgsBase : EventArgs
    {
        /// <summary>
        /// Constructs the base args with a default value.
        /// </summary>
        protected BooleanEventArgsBase(bool value)
        {
            // Value is set only here; the private setter keeps it fixed for derived args.
            this.Value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public bool Value { get; private set; }
    }
}
