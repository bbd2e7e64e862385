namespace RENVINIX.Atlas.Api.Data.Panning
{
    /// <summary>
    /// States a panner can report through State and StateChanged.
    /// </summary>
    public enum PanningState
    {
        Disabled,
        Paused,
        Seeking,
        Panning,
        AutoPan
    }
}
