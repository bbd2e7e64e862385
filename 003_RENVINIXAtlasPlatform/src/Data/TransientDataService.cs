using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Adds and removes transient parameters and data on the first session inside a composite
    /// session.
    /// </summary>
    internal sealed class TransientDataService : ITransientDataService
    {
        public TransientDataService(ILogger logger)
        {
            this.logger = logger;
        }

        public bool AddData(ICompositeSessionController compositeSession, string parameterIdentifier, long startTime, long interval, double[] values)
        {
            // We have to cast to one of the sessions here as any will do. A composite session is really just a wrapper around 
            // potentially many sessions so we can assume any session in the container is the right one.
            var sessionControllerInternal = compositeSession.SessionControllers.FirstOrDefault() as ISessionControllerInternal;

            var result = sessionControllerInternal?.TransientChannels.AddData(parameterIdentifier, startTime, interval, values);

            return result ?? false;
        }

        public bool AddData(ICompositeSessionController compositeSession, string parameterIdentifier, long[] timestamps, double[] values)
        {
            // Timestamps and values must pair one to one; a length mismatch is logged and nothing
            // is added.
            if (timestamps.Length != values.Length)
            {
                logger.Error($"Failed to add data for session as timestamps length {timestamps.Length} != values length {values.Length}");
                return false;
            }

            // We have to cast to one of the sessions here as any will do. A composite session is really just a wrapper around 
            // potentially many sessions so we can assume any session in the container is the right one.
            var sessionControllerInternal = compositeSession.SessionControllers.FirstOrDefault() as ISessionControllerInternal;

            var result = sessionControllerInternal?.TransientChannels.AddData(parameterIdentifier, timestamps, values);

            return result ?? false;
        }

        public bool AddParameter(ICompositeSessionController compositeSession, string identifier, string name, string description, string[] groups,
            double minimum, double maximum)
        {
            // We have to cast to one of the sessions here as any will do. A composite session is really just a wrapper around 
            // potentially many sessions so we can assume any session in the container is the right one.
            var sessionControllerInternal = compositeSession.SessionControllers.FirstOrDefault() as ISessionControllerInternal;

            var result = sessionControllerInternal?.TransientChannels.AddParameter(identifier, name, description, groups, minimum, maximum);

            return result ?? false;
        }

        public bool RemoveData(ICompositeSessionController compositeSession, string parameterIdentifier)
        {
            // We have to cast to one of the sessions here as any will do. A composite session is really just a wrapper around 
            // potentially many sessions so we can assume any session in the container is the right one.
            var sessionControllerInternal = compositeSession.SessionControllers.FirstOrDefault() as ISessionControllerInternal;

            var result = sessionControllerInternal?.TransientChannels.RemoveData(parameterIdentifier);

            return result ?? false;
        }

        public bool RemoveParameter(ICompositeSessionController compositeSession, string parameterIdentifier)
        {
            // We have to cast to one of the sessions here as any will do. A composite session is really just a wrapper around 
            // potentially many sessions so we can assume any session in the container is the right one.
            var sessionControllerInternal = compositeSession.SessionControllers.FirstOrDefault() as ISessionControllerInternal;

            var result = sessionControllerInternal?.TransientChannels.RemoveParameter(parameterIdentifier);

            return result ?? false;
        }

        private readonly ILogger logger;
    }
}
