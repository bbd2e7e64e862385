using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The palette the system colours are taken from.
    /// </summary>
    public interface ISystemColorProvider
    {
        AtlasColor[] DefaultSystemColorPalette { get; }
    }
}
