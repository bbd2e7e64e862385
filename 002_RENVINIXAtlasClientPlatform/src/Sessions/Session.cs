/*
 * Adapts a single session controller to the client ISession, reading identifier, key, name and
 * state from the controller on each access and converting state through the session state map,
 * which throws for unmapped values.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Data;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    internal sealed class Session: ISession
    {
        public Session(ISessionController sessionController)
        {
            this.sessionController = sessionController;
        }

        public Api.Core.Sessions.SessionIdentifier InstanceIdentifier => this.sessionController.InstanceIdentifier;

        public SessionKey Key => this.sessionController.Key;

        public string Name => this.sessionController.Name;

        public SessionState State => this.sessionController.State.ToClientApi();

        public TimeRange TimeRange
        {
            get
            {
                // Rebuilds the TimeRange only when the controller's start or end differs from the
                // stored one, so repeated reads with unchanged times return the stored range.
                if (this.timeRange.Start == this.sessionController.StartTime &&
                    this.timeRange.End == this.sessionController.EndTime)
                {
                    return this.timeRange;
                }

                return this.timeRange = new TimeRange(this.sessionController.StartTime, this.sessionController.EndTime);
            }
        }

        private readonly ISessionController sessionController;

        private TimeRange timeRange;
    }
}
