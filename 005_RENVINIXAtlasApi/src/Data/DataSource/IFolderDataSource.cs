/*
 * A folder source with a path, two processing switches, and a membership test for folder paths.
 */
namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface IFolderDataSource: IDataSource
    {
        string Path { get; }
        bool ProcessAssociates { get; }
        bool ProcessSubfolders { get; }

        bool FolderBelongsToThisDataSource(string folderPath);
    }
}
