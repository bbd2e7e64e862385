namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Batch operations that apply to all parameters at once.
    /// </summary>
    public enum AllParametersBatchOperationType
    {
        ResetParameterPropertiesToDefault,
        SyncParameterPropertiesToPrimary
    }
}
