/*
 * Exposes an underlying Stream and a CopyTo into another stream.
 */
using System.IO;

namespace RENVINIX.Atlas.Api
{
    public interface IStreamAdapter
    {
        Stream Stream { get; }

        void CopyTo(Stream destination);
    }
}
