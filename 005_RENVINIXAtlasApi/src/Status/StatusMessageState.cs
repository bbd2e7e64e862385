namespace RENVINIX.Atlas.Api.Status
{
    /// <summary>
    /// The severity of a status message.
    /// </summary>
    public enum StatusMessageState
    {
        Normal,

        Busy,

        Warning,

        Error
    }
}
