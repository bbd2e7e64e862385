using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to be sent to request opening of the marker editor.
    /// </summary>
    public sealed class OpenMarkersEditor : SignalBase
    {
        /// <summary>
        /// Carries no payload; it only asks for the marker editor to open.
        /// </summary>
        public OpenMarkersEditor()
        {

        }
    }
}
