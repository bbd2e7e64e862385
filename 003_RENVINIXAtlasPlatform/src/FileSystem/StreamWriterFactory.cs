/*
 * Returns a new StreamWriterAdapter over the given file stream adapter on every call, so callers
 * obtain writers through an interface.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform.Interfaces.FileSystem;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [ExcludeFromCodeCoverage]
    internal sealed class StreamWriterFactory : IStreamWriterFactory
    {
        public IStreamWriterAdapter Create(IFileStreamAdapter stream)
        {
            return new StreamWriterAdapter(stream);
        }
    }
}
