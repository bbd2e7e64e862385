using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class AddDisplay : SignalBase<AddDisplayArgs>
    {
        /// <summary>
        /// The payload names the display type to create and the page it goes on.
        /// </summary>
        public AddDisplay(AddDisplayArgs data) : base(data)
        {
        }
    }
}
