/*
 * Lists status message states; Normal is zero, the default, and all thirteen members have distinct
 * values from 0 to 12.
 */
namespace RENVINIX.Atlas.Api.Status
{
    public enum StatusMessageState
    {
        Normal,

        Busy,

        Warning,

        Error,
        // Names other versions use.
        Attention = 4,
        Complete = 5,
        Failure = 6,
        Information = 7,
        Loading = 8,
        NotReady = 9,
        Process = 10,
        Ready = 11,
        ok = 12
    }
}
