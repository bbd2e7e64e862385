namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The cloning service handed to property pages beside the clipboard service.
    /// </summary>
    public interface ICloneService
    {
    }
}
