/*
 * Loads a live session from a summary and a recorder mapping into a load context. A flag tells
 * whether this mapping is the first instance of it in its set.
 */
namespace RENVINIX.Atlas.Platform.Recorders
{
    using Api.Data.Sessions;
    using Api.Recorders;

    internal interface ILiveSessionLoadStrategy
    {
        void LoadLiveSession(ISessionSummary sessionSummary, IRecorderMappingItem recorderMappingItem, ISessionLoadRequestContext context, bool isFirstInstanceOfRecorderMappingInSet);
    }
}
