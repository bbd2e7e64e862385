/*
 * Contract for the list of service connections, each keyed by a Guid instance id. AddOrUpdate and
 * Remove change the list, and the matching events pass the affected Guid to listeners.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface IServiceConnectionController
	{
		event EventHandler<Guid> ConnectionAdded;
		event EventHandler<Guid> ConnectionModified;
		event EventHandler<Guid> ConnectionRemoved;
		IReadOnlyCollection<IServiceDataSource> ServiceConnections { get; }
		void AddOrUpdate(Guid serviceConnectionInstance, string friendlyName, ServiceConfig config, ServiceAccessToken accessToken = null);
		void Initialise();
		void Remove(Guid serviceConnectionInstance);
	}
}
