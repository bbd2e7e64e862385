namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Settings shared by the recorders.
    /// </summary>
    public interface IRecorderSettingsProvider
    {
        ISetNumberProvider RecorderNumberProvider { get; set; }
    }
}
