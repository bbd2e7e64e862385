using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// A null reference, the default, makes the receiver prompt the user for a session.
    /// </summary>
    public sealed class SessionReferenceLoad : SignalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionReferenceLoad"/> class.
        /// </summary>
        /// <param name="sessionReference">
        /// A session reference to load. If provided and it's valid, it will be loaded without user interaction. Otherwise user will be prompted to select the
        /// session to load.
        /// </param>
        public SessionReferenceLoad(SessionReference sessionReference = null)
        {
            // A valid reference loads without any user interaction.
            SessionReference = sessionReference;
        }

        public SessionReference SessionReference { get; }
    }
}
