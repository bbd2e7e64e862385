/*
 * Contract that exposes the database data sources in use, with calls to initialise and refresh
 * that set.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface IDataConnectionController
	{
		IEnumerable<IDatabaseDataSource> DataConnections { get; }
		void Initialise();
		void Refresh();
	}
}
