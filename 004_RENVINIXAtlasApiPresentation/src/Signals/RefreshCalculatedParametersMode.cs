namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Represents the refresh mode for RefreshCalculatedParameterSignal.
    /// </summary>
    public enum RefreshCalculatedParametersMode
    {
        /// <summary>
        /// The calculated parameters in the active display are refreshed.
        /// </summary>
        CurrentDisplay,

        /// <summary>
        /// The calculated parameters in all the displays are refreshed.
        /// </summary>
        AllDisplays
    }
}
