/*
 * Maps a recorder state to a data-source state: monitor and idle become Monitor, auto-record idle
 * becomes Idle, both recording states become Recording, and anything else becomes Monitor.
 */
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Extensions;

public static class RecorderStateExtensions
{
    public static DataSourceState GetRecorderDataSourceState(this RecorderState state)
    {
        return state switch
        {
            RecorderState.Monitor or RecorderState.Idle => DataSourceState.Monitor,
            RecorderState.AutoRecordIdle => DataSourceState.Idle,
            RecorderState.ManualRecording or RecorderState.AutoRecording => DataSourceState.Recording,
            _ => DataSourceState.Monitor
        };
    }
}
