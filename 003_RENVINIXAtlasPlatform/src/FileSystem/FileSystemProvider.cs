/*
 * Puts local and network file-system work behind IFileSystemProvider: checking and probing files
 * and folders, copying, deleting and enumerating them, listing drives, shares and network
 * machines, and comparing and splitting paths. Existence checks, write probes and single-file
 * deletes go through the injected fileService, while most other operations call File, Directory,
 * Path and DirectoryInfo directly. Path comparison is built on IncludeTrailingBackslashInPath and
 * PathsAreEquals, which IsSubfolderOf, IsParentFolderOf and IsRootDriveFolder reuse. Many methods
 * catch exceptions and log them or return false, null or an empty list, while the thin Path and
 * File wrappers let exceptions propagate. The only instance state is the two readonly dependencies
 * set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.FileSystem.Network;
using MESL.SqlRace.Common;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class FileSystemProvider : IFileSystemProvider
    {
        /// <summary>
        /// Neither dependency is checked for null, so a null argument only fails when a member that
        /// uses it runs.
        /// </summary>
        public FileSystemProvider(IFileService fileService, ILogger logger)
        {
            this.fileService = fileService;
            this.logger = logger;
        }

        public IObservable<FileSystemEventArgs> CreatedFiles { get; private set; }

        public IObservable<FileSystemEventArgs> DeletedFiles { get; private set; }

        public IObservable<ErrorEventArgs> Errors { get; private set; }

        /// <summary>
        /// Probes write access by opening the file for writing through the file service and closing
        /// it at once; nothing is written. A null or empty path counts as accessible, a missing
        /// file does not, and any exception from the existence check or the open (locked,
        /// read-only, denied) gives false.
        /// </summary>
        public bool CanAccessFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return true;
            }

            try
            {
                if (!fileService.Exists(filePath))
                {
                    return false;
                }

                var stream = fileService.OpenWrite(filePath);
                stream.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens with FileShare.Read, so the check fails while another process holds the file open
        /// for writing. On failure the result carries an error code instead of a plain failure
        /// where one can be obtained.
        /// </summary>
        public ReadOnlyFileAccessVerificationResult CanAccessFileInReadOnlyMode(string filePath)
        {
            try
            {
                if (!fileService.Exists(filePath))
                {
                    return ReadOnlyFileAccessVerificationResult.Failed;
                }

                using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    stream.Close();
                }
                return ReadOnlyFileAccessVerificationResult.AccessGranted;
            }
            catch (Exception ex)
            {
                try
                {
                    // Keeps the low 16 bits of the exception's HRESULT, which for errors raised
                    // from Win32 codes is the Win32 error code, and casts that to the result enum.
                    // For example 0x80070020 becomes 0x0020. C# allows the cast even when the enum
                    // names no member with that value.
                    return (ReadOnlyFileAccessVerificationResult)(Marshal.GetHRForException(ex) & 0xFFFF);
                }
                catch (Exception)
                {
                    // Reached only if reading the HRESULT itself throws.
                    return ReadOnlyFileAccessVerificationResult.Failed;
                }
            }
        }

        /// <summary>
        /// Tests writability by creating and removing a "_probe" subfolder, so it checks the right
        /// to create and delete directories rather than files. A missing folder returns false
        /// without logging; a failure while probing is logged and returns false.
        /// </summary>
        public bool CanWriteToFolder(string path)
        {
            if (!FolderExists(path))
            {
                return false;
            }

            var probeFileFolder = CombinePaths(new[] { path, "_probe" });
            try
            {
                // Removing a leftover probe folder first means CreateFolder really has to create a
                // directory, since Directory.CreateDirectory succeeds silently on one that already
                // exists.
                if (FolderExists(probeFileFolder))
                {
                    DeleteFolder(probeFileFolder);
                }
                CreateFolder(probeFileFolder);
                DeleteFolder(probeFileFolder);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("Failed to write to folder " + path + ".", ex);
                return false;
            }
        }

        public string ChangeExtension(string path, string extension)
        {
            return Path.ChangeExtension(path, extension);
        }

        public string CombinePaths(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>
        /// The third argument overwrites an existing destination file; the destination folder must
        /// already exist.
        /// </summary>
        public void CopyFile(string sourceFile, string destinationFile)
        {
            File.Copy(sourceFile, destinationFile, true);
        }

        /// <summary>
        /// Copies files first, then recurses into each subfolder. With Overwrite, existing
        /// destination files are replaced; with any other DuplicateFileAction, FileInfo.CopyTo
        /// throws on the first existing file, the error is logged and false is returned, and files
        /// already copied stay in place. A false from any subfolder stops the remaining siblings
        /// and propagates up.
        /// </summary>
        public bool CopyFolder(string sourceFolder, string destinationFolder, DuplicateFileAction duplicateFileAction)
        {
            try
            {
                var sourceDir = new DirectoryInfo(sourceFolder);
                // Subfolders are listed before the destination is created, so when the destination
                // is a new direct subfolder of the source it is not in this list and is not copied
                // into itself.
                var dirs = sourceDir.GetDirectories();

                if (!Directory.Exists(destinationFolder))
                {
                    Directory.CreateDirectory(destinationFolder);
                }

                var files = sourceDir.GetFiles();

                foreach (var file in files)
                {
                    var tempPath = Path.Combine(destinationFolder, file.Name);
                    file.CopyTo(tempPath, duplicateFileAction == DuplicateFileAction.Overwrite);
                }

                foreach (var subdir in dirs)
                {
                    var tempPath = Path.Combine(destinationFolder, subdir.Name);
                    if (!CopyFolder(subdir.FullName, tempPath, duplicateFileAction))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error occurred copying folder.", ex);
                return false;
            }
            return true;
        }

        public IFileStreamAdapter CreateFile(string fileName)
        {
            // FileMode.Create truncates an existing file or creates a new one, and the stream is
            // write-only.
            return new FileStreamAdapter(fileName, FileMode.Create, FileAccess.Write);
        }

        public void CreateFolder(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Encoding.ASCII turns every character outside 0–127 into '?', so non-ASCII text is not
        /// kept, and no byte-order mark is written. The using declaration disposes the stream when
        /// the method ends.
        /// </summary>
        public void CreateTextFileWithContent(string filename, string text)
        {
            using var stream = CreateFile(filename);
            var data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Numbering starts at _1 even when the plain name is free, and counts up until no file of
        /// that name exists. Example: "report.txt" in a folder holding report_1.txt and
        /// report_2.txt gives report_3.txt. Only files are checked, not folders, and the result is
        /// the full path joined with the directory.
        /// </summary>
        public string CreateUniqueFileName(string directory, string filename)
        {
            var formatString = "{0}{1}{2}";
            var onlyFileName = Path.GetFileNameWithoutExtension(filename);
            var extension = Path.GetExtension(filename);
            var newFileName = string.Format(formatString, onlyFileName, "_1", extension);
            var fullPath = Path.Combine(directory, newFileName);
            var fileVersion = 1;
            while (File.Exists(fullPath))
            {
                fileVersion++;
                newFileName = string.Format(formatString, onlyFileName, "_" + fileVersion, extension);
                fullPath = Path.Combine(directory, newFileName);
            }
            return fullPath;
        }

        /// <summary>
        /// Returns false without deleting when the file service reports that the file is missing,
        /// and true after a delete that does not throw.
        /// </summary>
        public bool DeleteFile(string filePath)
        {
            try
            {
                if (FileExists(filePath))
                {
                    fileService.Delete(filePath);
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return string.IsNullOrEmpty(ex.Message);
            }
        }

        /// <summary>
        /// Deletes every file in the tree through DeleteFile, then removes the folders that held
        /// them, then the root itself. Each folder is recorded once, when its first file is
        /// enumerated.
        /// </summary>
        public void DeleteFolder(string path)
        {
            var folders = new List<string>();
            var files = GetFilesInFolder(path, "*.*", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                var folderToDelete = GetDirectoryName(file);
                if (!folders.Contains(folderToDelete))
                {
                    folders.Add(folderToDelete);
                }
                DeleteFile(file);
            }

            for (int i = folders.Count - 1; i >= 0; i--)
            {
                // Folders are removed in reverse of the order they were recorded. Each call is
                // recursive, so it also removes empty subfolders and anything DeleteFile left
                // behind.
                Directory.Delete(folders[i], true);
            }

            // The root may hold no files itself and so be absent from the list, or may already be
            // gone, hence the separate check.
            if (FolderExists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Matches FileInfo.Extension, which includes the leading dot, with a case-sensitive
        /// Contains, so callers pass values like ".txt" in the exact case. Folders that deny access
        /// are skipped silently: at top level only, that leaves the result empty; recursively, only
        /// that folder is lost. Other errors, such as a missing folder, are not caught.
        /// </summary>
        public IEnumerable<FileInfo> EnumerateFilesByExtension(string path, SearchOption searchOption, params string[] extensions)
        {
            if (extensions == null)
            {
                throw new ArgumentNullException("extensions");
            }
            var fileList = new List<FileInfo>();
            var dirInfo = new DirectoryInfo(path);

            if (searchOption == SearchOption.TopDirectoryOnly)
            {
                try
                {
                    fileList.AddRange(dirInfo.GetFiles("*.*", searchOption)
                        .Where(f => extensions.Contains(f.Extension)));
                }
                catch (UnauthorizedAccessException) { }
            }
            else
            {
                this.Scan(fileList, dirInfo, extensions);
            }

            return fileList;
        }

        public bool FileExists(string filePath)
        {
            return fileService.Exists(filePath);
        }

        public bool FolderExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Each invalid file-name character becomes a space, so the length is unchanged: "a:b?.txt"
        /// becomes "a b .txt". A null name throws.
        /// </summary>
        public string GetCleanFileName(string fileName)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, ' ');
            }
            return fileName;
        }

        /// <summary>
        /// Lists only the immediate subfolders, skipping hidden and system ones unless asked for. A
        /// missing folder gives an empty list; errors from listing, such as denied access, are not
        /// caught.
        /// </summary>
        public IEnumerable<IDirectoryInfoAdapter> GetDirectories(string path, bool showHidden = false, bool showSystem = false)
        {
            var directories = new List<IDirectoryInfoAdapter>();
            var dirInfo = new DirectoryInfo(path);

            if (!dirInfo.Exists)
            {
                return directories;
            }

            foreach (var dir in dirInfo.GetDirectories())
            {
                if (!showHidden && (dir.Attributes & FileAttributes.Hidden) != 0)
                {
                    continue;
                }

                if (!showSystem && (dir.Attributes & FileAttributes.System) != 0)
                {
                    continue;
                }

                var directory = new DirectoryInfoAdapter
                {
                    Name = dir.Name,
                    Path = dir.FullName,
                    DateModified = dir.LastWriteTime
                };

                directories.Add(directory);
            }

            return directories;
        }

        /// <summary>
        /// Returns the parent folder only if it exists on disk, otherwise null. For a root such as
        /// "C:\" Path.GetDirectoryName gives null, which Directory.Exists rejects, so the result is
        /// null too. Invalid paths are logged and also give null.
        /// </summary>
        public string GetDirectoryName(string filename)
        {
            try
            {
                var directoryName = Path.GetDirectoryName(filename);
                if (Directory.Exists(directoryName))
                {
                    return directoryName;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Unable to get directory name from " + filename, ex);
            }
            return null;
        }

        /// <summary>
        /// A pure string operation with no disk check; unlike GetDirectoryName, the folder need not
        /// exist. Errors from malformed paths are logged and give null.
        /// </summary>
        public string GetDirectoryPath(string path)
        {
            try
            {
                var directory = Path.GetDirectoryName(path);
                return directory;
            }
            catch (Exception ex)
            {
                logger.Error("Cannot get directory for: " + path, ex);
            }
            return null;
        }

        /// <summary>
        /// Drives that are not ready, such as an empty removable drive, are skipped. The adapter's
        /// first argument is the drive name without backslashes, so "C:\" becomes "C:". An
        /// IOException while reading a drive skips it silently; other exceptions are logged as
        /// warnings through the static Log rather than the injected logger.
        /// </summary>
        public IEnumerable<IDriveInfoAdapter> GetDrives()
        {
            var drives = new List<IDriveInfoAdapter>();

            foreach (var drive in System.IO.DriveInfo.GetDrives())
            {
                try
                {
                    if (!drive.IsReady)
                    {
                        continue;
                    }

                    var rootDirectory = new DirectoryInfoAdapter
                    {
                        Name = drive.Name,
                        Path = drive.RootDirectory.Root.Name
                    };

                    var driveInfo = new DriveInfoAdapter(drive.Name.Replace("\\", ""), GetDriveAlias(drive), rootDirectory);

                    drives.Add(driveInfo);
                }
                catch (IOException)
                {
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, "Exception processing drive " + drive.Name);
                }
            }

            return drives;
        }

        public string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public DateTime GetFileLastAccessTime(string path)
        {
            return File.GetLastAccessTime(path);
        }

        public DateTime GetFileLastWriteTime(string path)
        {
            return File.GetLastWriteTime(path);
        }

        public string GetFileName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        public string GetFileNameWithExtension(string fileName)
        {
            return Path.GetFileName(fileName);
        }

        public string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// A null fileType lists every file through the pattern "*.*". A non-null fileType is split
        /// on '|' and each entry is compared with the lower-cased extension including its dot, so
        /// it must look like ".csv|.txt" in lower case; an entry without the dot never matches.
        /// Each result's Name has no extension. Any exception is logged and the list built so far
        /// is returned.
        /// </summary>
        public IEnumerable<IFileSystemInfoAdapter> GetFiles(string path, string fileType = null, bool showHidden = false, bool showSystem = false, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var files = new List<IFileSystemInfoAdapter>();

            try
            {
                var dir = new DirectoryInfo(path);

                if (dir.Exists)
                {
                    FileInfo[] authorizedFiles;

                    if (fileType == null || fileType.Split('|').Length == 0)
                    {
                        authorizedFiles = dir.GetFiles("*." + (fileType ?? "*"), searchOption);
                    }
                    else
                    {
                        var extensions = fileType.Split('|');
                        authorizedFiles = dir.EnumerateFiles("*", searchOption)
                                             .Where(f => extensions.Contains(f.Extension.ToLower()))
                                             .ToArray();
                    }

                    foreach (var file in authorizedFiles)
                    {
                        if (!showHidden && (file.Attributes & FileAttributes.Hidden) != 0)
                        {
                            continue;
                        }

                        if (!showSystem && (file.Attributes & FileAttributes.System) != 0)
                        {
                            continue;
                        }

                        files.Add(new FileSystemInfoAdapter
                        {
                            Name = GetFileName(file.FullName),
                            Path = file.FullName,
                            CreationTime = file.CreationTime,
                            LastAccessTime = file.LastAccessTime,
                            LastWriteTime = file.LastWriteTime
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Failed to open folder " + path + " or retrieve its contents.", ex);
            }

            return files;
        }

        /// <summary>
        /// A null folder throws here; the files themselves are enumerated lazily as the caller
        /// iterates.
        /// </summary>
        public IEnumerable<string> GetFilesInFolder(string folder, string searchPattern, SearchOption searchOption)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            return Directory.EnumerateFiles(folder, searchPattern, searchOption);
        }

        public string GetFullPath(string fileName)
        {
            return Path.GetFullPath(fileName);
        }

        /// <summary>
        /// The WinNT provider's top-level children are domains or workgroups, and within each only
        /// entries of schema class Computer are kept. The count is checked after each addition, so
        /// the inner break leaves the current domain and the outer check stops the search. A limit
        /// of zero or less still returns one machine if any is found.
        /// </summary>
        public IEnumerable<INetworkMachineInfoAdapter> GetNetworkMachines(int maxNumberOfMachines)
        {
            var networkMachines = new List<NetworkMachineInfoAdapter>();

            var domainContext = new DirectoryEntry("WinNT:");
            foreach (DirectoryEntry domain in domainContext.Children)
            {
                foreach (DirectoryEntry machine in domain.Children)
                {
                    if (machine.Name != "Schema" && machine.SchemaClassName == "Computer")
                    {
                        var rootDirectory = new DirectoryInfoAdapter
                        {
                            Name = machine.Name,
                            Path = @"\\" + machine.Name
                        };

                        networkMachines.Add(new NetworkMachineInfoAdapter(machine.Name, rootDirectory));

                        if (networkMachines.Count >= maxNumberOfMachines)
                        {
                            break;
                        }
                    }
                }

                if (networkMachines.Count >= maxNumberOfMachines)
                {
                    break;
                }
            }

            return networkMachines;
        }

        /// <summary>
        /// For a UNC path the leading "\\" is dropped so the split does not start with two empty
        /// entries: "\\server\share\dir" gives ["server", "share", "dir"] and "C:\a\b" gives ["C:",
        /// "a", "b"]. Only the platform separator is split on, so '/' stays inside an element.
        /// </summary>
        public string[] GetPathAsStringArrayOfDirectoryNames(string path)
        {
            if (IsUnmappedNetworkPath(path))
            {
                path = path.Substring(2);
            }

            var folders = path.Split(Path.DirectorySeparatorChar);
            return folders;
        }

        /// <summary>
        /// The search for the next separator starts at index 2 to skip the leading pair, and the
        /// result keeps it: "\\server\share\x" gives "\\server". A UNC path with no further
        /// separator is returned whole, and any other path gives an empty string.
        /// </summary>
        public string GetServerElementOfNetworkPath(string path)
        {
            if (!IsUnmappedNetworkPath(path))
            {
                return string.Empty;
            }

            var serverLength = path.IndexOf(Path.DirectorySeparatorChar, 2);
            if (serverLength < 0)
            {
                return path;
            }

            var server = path.Substring(0, serverLength);
            return server;
        }

        public IEnumerable<IDirectoryInfoAdapter> GetShares(string path)
        {
            var shares = new List<IDirectoryInfoAdapter>();
            // A null result from the share lookup yields an empty list; only disk shares are kept.
            var shareInfo = ShareCollection.GetShares(path);

            if (shareInfo == null)
            {
                return shares;
            }

            foreach (Share share in shareInfo)
            {
                if (share.ShareType == ShareType.Disk)
                {
                    var shareDirectory = new DirectoryInfoAdapter
                    {
                        Name = share.Root.Name,
                        Path = share.Root.FullName
                    };

                    shares.Add(shareDirectory);
                }
            }

            return shares;
        }

        /// <summary>
        /// Returns the full path of the most recently written file directly in the folder, or null
        /// if it has none. A missing folder throws.
        /// </summary>
        public string GetTempFile(string workbooksFolderPath)
        {
            var dirInfo = new DirectoryInfo(workbooksFolderPath);
            var latestFile = dirInfo.GetFiles().OrderByDescending(f => f.LastWriteTime).FirstOrDefault();
            return latestFile == null ? null : latestFile.FullName;
        }

        public string GetTempFilename()
        {
            // Path.GetTempFileName creates an empty file on disk and returns its path, so the
            // caller owns that file.
            return Path.GetTempFileName();
        }

        /// <summary>
        /// Any path starting with a slash or backslash counts as a network path, including a rooted
        /// local path such as "\Windows". Otherwise the answer comes from the type of the drive
        /// holding the path's root.
        /// </summary>
        public bool IsNetworkPath(string path)
        {
            if (path.StartsWith("/", StringComparison.Ordinal) || path.StartsWith(@"\", StringComparison.Ordinal))
            {
                return true;
            }

            var pathInfo = new DriveInfo(Path.GetPathRoot(path));
            return pathInfo.DriveType == DriveType.Network;
        }

        public bool IsParentFolderOf(string childPath, string parentPath)
        {
            // Swaps the arguments so IsSubfolderOf receives parent first, then child.
            return IsSubfolderOf(parentPath, childPath);
        }

        /// <summary>
        /// A drive root such as "C:\" has no parent; a UNC share root can also have none, so
        /// IsNetworkPath rules it out.
        /// </summary>
        public bool IsRootDriveFolder(string path)
        {
            var dirInfo = new DirectoryInfo(IncludeTrailingBackslashInPath(path));
            return dirInfo.Parent == null && !IsNetworkPath(path);
        }

        /// <summary>
        /// Climbs the child's ancestors and returns true as soon as one equals the parent, at any
        /// depth of nesting. A path is not its own subfolder: equal paths give false. Comparisons
        /// go through PathsAreEquals, so case and trailing backslashes do not matter.
        /// </summary>
        public bool IsSubfolderOf(string parentPath, string childPath)
        {
            var parentInfo = new DirectoryInfo(IncludeTrailingBackslashInPath(parentPath));
            var childInfo = new DirectoryInfo(IncludeTrailingBackslashInPath(childPath));

            while (!PathsAreEquals(parentInfo.FullName, childInfo.FullName))
            {
                while (childInfo.Parent != null)
                {
                    if (PathsAreEquals(childInfo.Parent.FullName, parentInfo.FullName))
                    {
                        return true;
                    }
                    childInfo = childInfo.Parent;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Only a leading pair of backslashes counts; "//server" is not recognised.
        /// </summary>
        public bool IsUnmappedNetworkPath(string path)
        {
            return path.StartsWith(@"\\", StringComparison.Ordinal);
        }

        public void MoveFile(string oldPath, string newPath)
        {
            File.Move(oldPath, newPath);
        }

        /// <summary>
        /// The default FileShare.None keeps other openers out until the stream is disposed.
        /// </summary>
        public IFileStreamAdapter OpenFile(string fileName, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.None)
        {
            return new FileStreamAdapter(fileName, fileMode, fileAccess, fileShare);
        }

        /// <summary>
        /// Same as OpenFile except that the default mode creates the file when it is missing.
        /// </summary>
        public IFileStreamAdapter OpenFileOrCreate(string fileName, FileMode fileMode = FileMode.OpenOrCreate, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.None)
        {
            return new FileStreamAdapter(fileName, fileMode, fileAccess, fileShare);
        }

        public IFileStreamAdapter OpenRead(string fileName)
        {
            return OpenFile(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
        }

        /// <summary>
        /// Both paths are made absolute with a trailing backslash, resolving relative ones against
        /// the current directory, then compared case-insensitively, so "C:\Data" equals "c:\data\".
        /// </summary>
        public bool PathsAreEquals(string path1, string path2)
        {
            var fullPath1 = Path.GetFullPath(IncludeTrailingBackslashInPath(path1));
            var fullPath2 = Path.GetFullPath(IncludeTrailingBackslashInPath(path2));

            return string.Equals(fullPath1, fullPath2, StringComparison.OrdinalIgnoreCase);
        }

        public byte[] ReadAllBytes(string filename)
        {
            return File.ReadAllBytes(filename);
        }

        /// <summary>
        /// FileShare.ReadWrite lets this read a file another process is still writing to. An empty
        /// file gives an empty list, but any failure is logged and gives null, so callers must
        /// handle both.
        /// </summary>
        public IList<string> ReadAllLinesInFile(string filePath)
        {
            try
            {
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var streamReader = new StreamReader(fileStream))
                {
                    var lines = new List<string>();
                    while (!streamReader.EndOfStream)
                    {
                        lines.Add(streamReader.ReadLine());
                    }

                    return lines;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Failed to read file " + filePath + " and retrieve its contents.", ex);
                return null;
            }
        }

        /// <summary>
        /// StreamReader picks the encoding from a byte-order mark and otherwise reads UTF-8.
        /// Failures are logged and give null.
        /// </summary>
        public string ReadToEnd(string filename)
        {
            try
            {
                using (var sr = new StreamReader(filename))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                logger.Error("Failed to read file " + filename + " and retrieve its contents.", ex);
                return null;
            }
        }

        /// <summary>
        /// TrimEnd removes every trailing separator, not just one: "C:\a\\" gives "C:\a" and "C:\"
        /// gives "C:".
        /// </summary>
        public string RemoveTrailingSlash(string path)
        {
            if (path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                return path.TrimEnd(Path.DirectorySeparatorChar);
            }

            return path;
        }

        public void RenameFolder(string sourceDirName, string destDirName)
        {
            Directory.Move(sourceDirName, destDirName);
        }

        /// <summary>
        /// The trim is used only for the test, so the returned path keeps its whitespace: "C:\a "
        /// becomes "C:\a \", while "C:\a\ " is returned unchanged. The appended separator is always
        /// a backslash.
        /// </summary>
        public string IncludeTrailingBackslashInPath(string aPath)
        {
            if (!aPath.Trim().EndsWith(@"\", StringComparison.Ordinal))
            {
                return aPath + @"\";
            }
            else
            {
                return aPath;
            }
        }

        /// <summary>
        /// Has the shell parse a name like "C:" into an item ID list, then asks for that item's
        /// parent-relative editing name. If either call returns a non-zero result or no name, the
        /// result is null; if an exception is thrown, the volume label is used instead.
        /// </summary>
        private static string GetDriveAlias(DriveInfo drive)
        {
            try
            {
                IntPtr pNativeIDList;
                uint attribs;
                var driveName = drive.Name.Replace(@"\", string.Empty);

                if (NativeMethods.SHParseDisplayName(driveName, IntPtr.Zero, out pNativeIDList, 0, out attribs) == 0 &&
                    NativeMethods.SHGetNameFromIDList(pNativeIDList, NativeMethods.SIGDN.PARENTRELATIVEEDITING, out var alias) == 0 && alias != null)
                {
                    return alias;
                }
                return null;
            }
            catch (Exception)
            {
                return drive.VolumeLabel;
            }
        }

        /// <summary>
        /// Subfolders are scanned before this folder's files are added, so deeper files come first
        /// in the list. An access error in a subfolder is caught inside its own call, so its
        /// siblings still run; one from this folder's own listing skips the rest of this folder.
        /// </summary>
        private void Scan(List<FileInfo> files, DirectoryInfo dir, params string[] extensions)
        {
            try
            {
                foreach (var subDir in dir.GetDirectories())
                {
                    this.Scan(files, subDir, extensions);
                }

                files.AddRange(dir.GetFiles("*.*", SearchOption.TopDirectoryOnly).Where(f => extensions.Contains(f.Extension)));
            }
            catch (UnauthorizedAccessException) { }
        }

        private readonly IFileService fileService;
        private readonly ILogger logger;
    }
}
