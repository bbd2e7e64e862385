/*
 * Exposes a real FileStream through the file stream adapter interfaces, and the adapter is itself
 * the stream it hands out.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [ExcludeFromCodeCoverage]
    internal class FileStreamAdapter : FileStream, IFileStreamAdapter
    {
        public FileStreamAdapter(string path, FileMode fileMode)
            : base(path, fileMode)
        {
        }

        public FileStreamAdapter(string path, FileMode fileMode, FileAccess fileAccess)
            : base(path, fileMode, fileAccess)
        {
        }

        public FileStreamAdapter(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
            : base(path, fileMode, fileAccess, fileShare)
        {
        }

        public Stream Stream => this;

        void IStreamAdapter.CopyTo(Stream destination)
        {
            // Inside the class this call resolves to Stream.CopyTo, not back to this explicit
            // implementation, so it does not recurse.
            this.CopyTo(destination);
        }
    }
}
