/*
 * A data source that exposes its IServiceConnection through Connection.
 */
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface IServiceDataSource : IDataSource
    {
        IServiceConnection Connection { get; }
    }
}
