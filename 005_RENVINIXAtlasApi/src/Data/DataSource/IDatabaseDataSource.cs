/*
 * A data source that exposes its IDatabaseConnection through Connection.
 */
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface IDatabaseDataSource : IDataSource
    {
        IDatabaseConnection Connection { get; }
    }
}
