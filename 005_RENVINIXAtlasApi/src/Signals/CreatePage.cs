using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Adds a new page with the selected layout option.
    /// </summary>
    public sealed class CreatePage : SignalBase
    {
        /// <summary>
        /// Carries no payload; the layout comes from the current selection, not from this signal.
        /// </summary>
        public CreatePage()
        {

        }
    }
}
