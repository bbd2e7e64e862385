/*
 * Selects a live session load strategy for a given RecorderMode value.
 */
namespace RENVINIX.Atlas.Platform.Recorders
{
    using Api.Model;

    internal interface ILiveSessionLoadStrategyFactory
    {
        ILiveSessionLoadStrategy GetStrategy(RecorderMode recorderMode);
    }
}
