/*
 * Exposes StreamWriter through an adapter interface. The constructor casts the adapter to Stream,
 * so an implementation that isn't a Stream throws.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform.Interfaces.FileSystem;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [ExcludeFromCodeCoverage]
    internal sealed class StreamWriterAdapter : StreamWriter, IStreamWriterAdapter
    {
        public StreamWriterAdapter(IFileStreamAdapter stream)
            : base((Stream)stream)
        {
        }
    }
}
