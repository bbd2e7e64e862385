/*
 * Data source that also exposes its recorder type controller.
 */
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecorderDataSource : IDataSource
    {
        IRecorderTypeController RecorderTypeController { get; }
    }
}
