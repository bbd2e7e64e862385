/*
 * Minimal file operations: delete, existence check, and opening for writing.
 */
using System.IO;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    internal interface IFileService
    {
        void Delete(string path);

        bool Exists(string path);

        Stream OpenWrite(string path);
    }
}
