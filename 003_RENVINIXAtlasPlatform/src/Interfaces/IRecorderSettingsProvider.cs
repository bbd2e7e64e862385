namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Settings the recorders apply to the sessions they record.
    /// </summary>
    public interface IRecorderSettingsProvider
    {
        ISetNumberProvider RecorderNumberProvider { get; set; }
    }
}
