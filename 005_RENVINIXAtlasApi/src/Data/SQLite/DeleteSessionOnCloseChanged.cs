using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Data.SQLite
{
    /// <summary>
    /// Sent with the new value when the delete-session-on-close setting changes.
    /// </summary>
    public sealed class DeleteSessionOnCloseChanged : SignalBase<bool>
    {
        public DeleteSessionOnCloseChanged(bool data) : base(data)
        {
        }
    }
}
