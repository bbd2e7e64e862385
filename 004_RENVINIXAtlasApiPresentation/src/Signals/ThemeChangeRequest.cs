using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// A signal which indicates that the Theme has changed
    /// </summary>
    public sealed class ThemeChangeRequest : SignalBase<string>
    {
        /// <summary>
        /// The theme is passed as a plain string and is not checked here.
        /// </summary>
        public ThemeChangeRequest(string data) : base(data)
        {
        }
    }
}
