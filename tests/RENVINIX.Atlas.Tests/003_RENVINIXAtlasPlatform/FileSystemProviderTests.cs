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

                Assert.True(files.CanWriteToFolder(platform.Root));
                files.DeleteFolder(onlySubfolders);

                Assert.False(Directory.Exists(Path.Combine(platform.Root, "_probe")));
                Assert.False(Directory.Exists(onlySubfolders));
            }
        }
    }
}
