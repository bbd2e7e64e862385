/*
 * Three source states; Monitor is 0, so an unset value reads as Monitor.
 */
namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public enum DataSourceState
    {
        Monitor,
        Idle,
        Recording,
    }
}
