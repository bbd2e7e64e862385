/*
 * Exercises the file system provider on real folders under a PlatformContainer root: deleting,
 * listing, copying and probing access. Each test creates its own container and the files it needs,
 * then checks both the provider's return value and what is left on disk.
 */
using System.IO;
using System.Linq;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class FileSystemProviderTests
    {
        [Fact]
        public void FoldersWithoutFilesOfTheirOwnAreDeleted()
        {
            using (var platform = new PlatformContainer())
            {
                var files = platform.Resolve<IFileSystemProvider>();
                var onlySubfolders = Path.Combine(platform.Root, "outer");
                Directory.CreateDirectory(Path.Combine(onlySubfolders, "inner"));
                File.WriteAllText(Path.Combine(onlySubfolders, "inner", "a.txt"), "a");

                // The write check runs before the delete, and the later _probe assertion checks
                // that it leaves no folder behind in the root.
                Assert.True(files.CanWriteToFolder(platform.Root));
                // outer holds no file directly, only inner with a.txt, and the whole tree must go.
                files.DeleteFolder(onlySubfolders);

                Assert.False(Directory.Exists(Path.Combine(platform.Root, "_probe")));
                Assert.False(Directory.Exists(onlySubfolders));
            }
        }

        [Fact]
        public void FilesOfATypeAreListedFromAllFolders()
        {
            using (var platform = new PlatformContainer())
            {
                Directory.CreateDirectory(Path.Combine(platform.Root, "sub"));
                File.WriteAllText(Path.Combine(platform.Root, "a.xml"), "a");
                File.WriteAllText(Path.Combine(platform.Root, "sub", "b.xml"), "b");

                var found = platform.Resolve<IFileSystemProvider>().GetFiles(platform.Root, ".xml", searchOption: SearchOption.AllDirectories);

                // Names come back without the .xml extension and in no asserted order, so they are
                // sorted before comparing.
                Assert.Equal(new[] { "a", "b" }, found.Select(x => x.Name).OrderBy(x => x));
            }
        }

        [Fact]
        public void FailedSubfolderCopyFailsTheWholeCopy()
        {
            using (var platform = new PlatformContainer())
            {
                var source = Path.Combine(platform.Root, "source");
                var target = Path.Combine(platform.Root, "target");
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                Directory.CreateDirectory(target);
                // A file where the subfolder has to go.
                File.WriteAllText(Path.Combine(target, "sub"), "in the way");

                // The file named sub blocks creating the subfolder even with Overwrite, and that
                // one failure makes CopyFolder return false.
                Assert.False(platform.Resolve<IFileSystemProvider>().CopyFolder(source, target, DuplicateFileAction.Overwrite));
            }
        }

        [Fact]
        public void MissingFileIsNotAccessibleAndIsNotCreated()
        {
            using (var platform = new PlatformContainer())
            {
                var missing = Path.Combine(platform.Root, "gone.ssn");

                // The access check must not create the file as a side effect, which the second
                // assertion confirms.
                Assert.False(platform.Resolve<IFileSystemProvider>().CanAccessFile(missing));
                Assert.False(File.Exists(missing));
            }
        }
    }
}
