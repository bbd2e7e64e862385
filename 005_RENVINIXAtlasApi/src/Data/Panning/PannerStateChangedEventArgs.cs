using System;
using RENVINIX.Atlas.Api.Data.Panning;

namespace RENVINIX.Atlas.Api.Data.Panning
{
    /// <summary>
    /// Provides information about a <see cref="PannerStateChangedEvent" />.
    /// </summary>
    public sealed class PannerStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Intializes the event args.
        /// </summary>
        /// <param name="state">The current state of the panner.</param>
        /// <param name="rate">The panning rate.</param>
        public PannerStateChangedEventArgs(PanningState state, double rate)
        {
            // Rate is stored for every state, but it is meaningful only for the streaming and
            // animating states.
            State = state;
            Rate = rate;
        }

        /// <summary>
        /// The panning rate when the state is <see cref="PanningState.Streaming" /> and <see cref="PanningState.Animating" />.
        /// </summary>
        public double Rate { get; private set; }

        /// <summary>
        /// The panning state.
        /// </summary>
        public PanningState State { get; private set; }
    }
}
