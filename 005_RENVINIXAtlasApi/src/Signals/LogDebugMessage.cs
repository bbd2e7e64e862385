namespace RENVINIX.Atlas.Api.Signals
{
    using Core.Signals;

    /// <summary>
    /// Signal to be used to alert the logger of a debug message
    /// - not for production.
    /// </summary>
    public sealed class LogDebugMessage : SignalBase<string>
    {
        /// <summary>
        /// The payload is the debug text, which is sent to the logger only.
        /// </summary>
        public LogDebugMessage(string data) : base(data)
        {
        }
    }
}
