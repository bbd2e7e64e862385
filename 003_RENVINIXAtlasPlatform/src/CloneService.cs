using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform
{
    /// <summary>
    /// The cloning service handed to the display and parameter property pages.
    /// </summary>
    internal sealed class CloneService : ICloneService
    {
    }
}
