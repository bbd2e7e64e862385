using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Hands out and takes back the colours of composite sessions.
    /// </summary>
    public interface ICompositeSessionColorProvider
    {
        void ReleaseColor(AtlasColor color);

        AtlasColor TakeNextColor();

        bool TryTakeColor(AtlasColor color);
    }
}
