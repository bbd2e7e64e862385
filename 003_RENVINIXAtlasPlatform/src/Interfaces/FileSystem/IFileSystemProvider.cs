/*
 * Declares the whole file-system surface the application uses: path string helpers, file and
 * folder queries and changes, stream opening, drive, network machine and share listing, and
 * observable streams of created, deleted and error events. Most results come back as adapter
 * interfaces; EnumerateFilesByExtension alone yields FileInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RENVINIX.Atlas.Api
{
    public interface IFileSystemProvider
    {
        /// <summary>
        /// Created and deleted notifications arrive as FileSystemEventArgs; Errors carries
        /// ErrorEventArgs, whose GetException gives the failure.
        /// </summary>
        IObservable<FileSystemEventArgs> CreatedFiles { get; }

        IObservable<FileSystemEventArgs> DeletedFiles { get; }

        IObservable<ErrorEventArgs> Errors { get; }

        bool CanAccessFile(string filePath);

        /// <summary>
        /// Unlike the yes or no of CanAccessFile, this reports why a read-only open failed.
        /// </summary>
        ReadOnlyFileAccessVerificationResult CanAccessFileInReadOnlyMode(string filePath);

        bool CanWriteToFolder(string path);

        string ChangeExtension(string path, string extension);

        string CombinePaths(params string[] paths);

        void CopyFile(string sourceFile, string destinationFile);

        /// <summary>
        /// A file already at the destination is skipped or overwritten as DuplicateFileAction says;
        /// the bool reports the outcome.
        /// </summary>
        bool CopyFolder(string sourceFolder, string destinationFolder, DuplicateFileAction duplicateFileAction);

        IFileStreamAdapter CreateFile(string fileName);

        void CreateFolder(string path);

        void CreateTextFileWithContent(string filename, string text);

        string CreateUniqueFileName(string directory, string filename);

        bool DeleteFile(string filePath);

        void DeleteFolder(string path);

        IEnumerable<FileInfo> EnumerateFilesByExtension(string path, SearchOption searchOption, params string[] extensions);

        bool FileExists(string filePath);

        bool FolderExists(string path);

        string GetCleanFileName(string fileName);

        IEnumerable<IDirectoryInfoAdapter> GetDirectories(string path, bool showHidden = false, bool showSystem = false);

        string GetDirectoryName(string filename);

        string GetDirectoryPath(string path);

        IEnumerable<IDriveInfoAdapter> GetDrives();

        string GetExtension(string path);

        DateTime GetFileLastAccessTime(string path);

        DateTime GetFileLastWriteTime(string path);

        string GetFileName(string fileName);

        string GetFileNameWithExtension(string fileName);

        string GetFileNameWithoutExtension(string path);

        /// <summary>
        /// With its defaults it searches only the top folder, with showHidden and showSystem off
        /// and fileType null.
        /// </summary>
        IEnumerable<IFileSystemInfoAdapter> GetFiles(string path, string fileType = null, bool showHidden = false, bool showSystem = false, SearchOption searchOption = SearchOption.TopDirectoryOnly);

        IEnumerable<string> GetFilesInFolder(string folder, string searchPattern, SearchOption searchOption);

        string GetFullPath(string fileName);

        IEnumerable<INetworkMachineInfoAdapter> GetNetworkMachines(int maxNumberOfMachines);

        string[] GetPathAsStringArrayOfDirectoryNames(string path);

        string GetServerElementOfNetworkPath(string path);

        IEnumerable<IDirectoryInfoAdapter> GetShares(string path);

        string GetTempFile(string workbooksFolderPath);

        string GetTempFilename();

        bool IsNetworkPath(string path);

        /// <summary>
        /// Argument order differs: IsParentFolderOf takes the child first, IsSubfolderOf takes the
        /// parent first; swapping them asks the opposite question.
        /// </summary>
        bool IsParentFolderOf(string childPath, string parentPath);

        bool IsRootDriveFolder(string path);

        bool IsSubfolderOf(string parentPath, string childPath);

        bool IsUnmappedNetworkPath(string path);

        void MoveFile(string oldPath, string newPath);

        /// <summary>
        /// Defaults open an existing file read-only with FileShare.None, so no other handle may
        /// open it while this stream stays open.
        /// </summary>
        IFileStreamAdapter OpenFile(string fileName, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.None);

        /// <summary>
        /// Same defaults as OpenFile except the mode, OpenOrCreate, which makes the file when it is
        /// missing.
        /// </summary>
        IFileStreamAdapter OpenFileOrCreate(string fileName, FileMode fileMode = FileMode.OpenOrCreate, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.None);

        IFileStreamAdapter OpenRead(string fileName);

        bool PathsAreEquals(string path1, string path2);

        byte[] ReadAllBytes(string filename);

        IList<string> ReadAllLinesInFile(string filePath);

        string ReadToEnd(string filename);

        string RemoveTrailingSlash(string path);

        void RenameFolder(string sourceDirName, string destDirName);

        string IncludeTrailingBackslashInPath(string aPath);
    }
}
