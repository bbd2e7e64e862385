/*
 * Result of a connection check: failed, succeeded, succeeded read-only, or still checking.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    enum ConnectionCheckState
    {
        Fail,
        Success,
        SuccessReadOnly,
        Checking
    }
}
