using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Data.SQLite
{
    /// <summary>
    /// Sent when the setting that deletes recorded sessions on close changes; carries the new
    /// value.
    /// </summary>
    public sealed class DeleteSessionOnCloseChanged : SignalBase<bool>
    {
        public DeleteSessionOnCloseChanged(bool deleteSessionOnClose) : base(deleteSessionOnClose)
        {
        }
    }
}
