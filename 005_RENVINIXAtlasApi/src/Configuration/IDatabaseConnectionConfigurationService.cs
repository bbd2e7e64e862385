/*
 * Keeps a list of database connections that callers read but change only through add, update and
 * remove calls, each returning a bool. UpdateConnection takes the new connection first and the old
 * one second.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IDatabaseConnectionConfigurationService
  {
    event EventHandler ConnectionsRefreshed;

    IReadOnlyList<IDatabaseConnection> DatabaseConnections { get; }

    bool AddConnection(IDatabaseConnection connection);
    void Initialize();
    void Load();
    bool RemoveConnection(IDatabaseConnection connection);
    bool Save();
    bool UpdateConnection(IDatabaseConnection newConnection, IDatabaseConnection oldConnection);
  }
}
