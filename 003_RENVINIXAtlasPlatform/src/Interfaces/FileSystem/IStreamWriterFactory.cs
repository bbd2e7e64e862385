/*
 * Wraps a file stream adapter in a stream writer adapter.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.FileSystem
{
    using RENVINIX.Atlas.Api;

    internal interface IStreamWriterFactory
    {
        IStreamWriterAdapter Create(IFileStreamAdapter stream);
    }
}
