using System.IO;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A stream behind an adapter.
    /// </summary>
    public interface IStreamAdapter
    {
        Stream Stream { get; }

        void CopyTo(Stream destination);
    }
}
