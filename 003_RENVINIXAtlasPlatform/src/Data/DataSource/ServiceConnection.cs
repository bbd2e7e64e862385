using System;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    /// <summary>
    /// One configured service connection, keyed by its settings instance GUID.
    /// </summary>
    internal sealed class ServiceConnection : IServiceConnection
    {
        public ServiceConnection(Guid instance)
        {
            Instance = instance;
        }

        public ServiceAccessToken AccessToken { get; set; }

        public ServiceConfig Config { get; set; }

        public Guid Instance { get; }

        public string FriendlyName { get; set; }
    }
}
