/*
 * Forwards each IFileService call unchanged to the matching static System.IO.File method; the
 * stream from OpenWrite belongs to the caller, who must dispose it.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [ExcludeFromCodeCoverage]
    internal sealed class FileService : IFileService
    {
        public void Delete(string path)
        {
            File.Delete(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public Stream OpenWrite(string path)
        {
            return File.OpenWrite(path);
        }
    }
}
