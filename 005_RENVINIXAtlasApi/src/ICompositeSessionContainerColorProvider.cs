using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Hands out and takes back the colours of composite session containers.
    /// </summary>
    public interface ICompositeSessionContainerColorProvider
    {
        void ReleaseColor(AtlasColor color);

        void Reset();

        AtlasColor TakeNextColor();

        bool TryTakeColor(AtlasColor color);
    }
}
