using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Hands out and takes back the colours of parameters.
    /// </summary>
    public interface IParameterColorProvider
    {
        void ReleaseColor(AtlasColor color);

        void Reset();

        AtlasColor TakeNextColor();
    }
}
