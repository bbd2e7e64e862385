/*
 * Contract for querying session summaries over a connection string: all of them, a limited
 * filtered set, those for given keys, or one by key, plus session data item names mapped to their
 * values.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionQueryService
	{
		IReadOnlyDictionary<string, List<string>> GetSessionDataItemNamesAndValues(string connectionString);
		IList<ISessionSummary> LoadSessionSummaries(string connectionString);
		IList<ISessionSummary> LoadSessionSummaries(string connectionString, int resultLimit, Expression expression);
		IList<ISessionSummary> LoadSessionSummaries(string connectionString, IList<SessionKey> sessionKeys);
		ISessionSummary LoadSessionSummary(string connectionString, SessionKey sessionKey);
	}
}
