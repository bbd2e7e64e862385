/*
 * Maps a session summary to its SessionSourceType.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionSourceTypeProvider
	{
		SessionSourceType Provide(ISessionSummary sessionSummary);
	}
}
