/*
 * Reads and writes a TConfig paired with a friendly name to a file, and names the file type
 * through FilenameExtension. Each call can be cancelled, and the token is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface IDataSourceConfigSerialization<TConfig>
    {
        string FilenameExtension { get; }

        Task<(string friendlyName, TConfig config)> ReadDataSourceConfigAsync(string file, CancellationToken cancellationToken = default(CancellationToken));
        Task WriteDataSourceConfigAsync(string file, string friendlyName, TConfig config, CancellationToken cancellationToken = default(CancellationToken));
    }
}
