namespace RENVINIX.Atlas.Api
{
    using System;

    using RENVINIX.Atlas.Api.Core;

    /// <summary>
    /// Event Args for Color Changed Event
    /// </summary>
    public sealed class ColorChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="color">The color changed to</param>
        public ColorChangedEventArgs(AtlasColor color)
        {
            // Color is assigned only here; the private setter stops handlers changing what later
            // handlers see.
            this.Color = color;
        }

        /// <summary>
        /// The color that changed
        /// </summary>
        public AtlasColor Color { get; private set; }
    }
}
