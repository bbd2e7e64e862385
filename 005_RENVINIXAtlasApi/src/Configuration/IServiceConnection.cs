/*
 * A named service connection with a fixed instance id, plus a settable access token and
 * configuration.
 */
using System;
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IServiceConnection
  {
    ServiceAccessToken AccessToken { get; set; }

    ServiceConfig Config { get; set; }

    Guid Instance { get; }

    string FriendlyName { get; set; }
  }
}
