/*
 * Lists batch operations on all parameters; the first two are 0 and 1, and the rest take explicit
 * values from 2 to 5.
 */
namespace RENVINIX.Atlas.Api.Signals
{
    public enum AllParametersBatchOperationType
    {
        ResetParameterPropertiesToDefault,
        SyncParameterPropertiesToPrimary,
        // Names other versions use.
        ResetToDefault = 2,
        SyncToPrimary = 3,
        ToggleCompareToPrimary = 4,
        ToggleDefault = 5
    }
}
