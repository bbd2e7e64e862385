/*
 * Presents a composite session controller from the Atlas API as the client-facing
 * ICompositeSession, reading values from the controller on each property access. State is
 * translated through ToClientApi, child sessions are resolved through the shared session instance
 * registry, and laps pass through a wrapper collection held in a field. The two time range
 * properties keep the last range they built and build a new one only when the controller's start
 * or end has changed.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Client.Platform.Data;
using RENVINIX.Atlas.Client.Platform.Factories;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    internal sealed class CompositeSession: ICompositeSession
    {
        public CompositeSession(ICompositeSessionController compositeSessionController, ISessionInstanceRegistry sessionInstanceRegistry)
        {
            this.compositeSessionController = compositeSessionController;
            this.sessionInstanceRegistry = sessionInstanceRegistry;
        }

        public long CursorPoint => this.compositeSessionController.Point;

        public string Identifier => this.compositeSessionController.Identifier;

        public Api.Core.Sessions.CompositeSessionIdentifier InstanceIdentifier => this.compositeSessionController.InstanceIdentifier;

        public bool IsPrimary => this.compositeSessionController.IsPrimary;        

        public CompositeSessionKey Key => this.compositeSessionController.Key;

        /// <summary>
        /// The lapsWrapper field is passed by reference, so LapWrapper.ToCollection can assign it
        /// and the result is kept across calls.
        /// </summary>
        public IReadOnlyList<ILap> Laps => LapWrapper.ToCollection(this.compositeSessionController.Laps, ref this.lapsWrapper);

        public long Offset => this.compositeSessionController.ManualOffset.Time;

        public DateTime SessionEpoch => this.compositeSessionController.SessionEpochDate;

        public IEnumerable<ISession> Sessions => this.sessionInstanceRegistry.GetSessions(this.compositeSessionController.SessionControllers);

        public SessionState State => this.compositeSessionController.State.ToClientApi();

        public TimeRange TimebaseRange
        {
            get
            {
                // With no timebase, the range is zero at both ends, and that zero range is stored
                // so the next comparison starts from it.
                if (this.compositeSessionController.Timebase == null)
                {
                    return this.timebaseRange = new TimeRange(0, 0);
                }

                var range = this.compositeSessionController.Timebase;

                if (this.timebaseRange.Start == range.Start && this.timebaseRange.End == range.End)
                {
                    return this.timebaseRange;
                }

                return this.timebaseRange = new TimeRange(range.Start, range.End);
            }
        }

        public TimeRange TimeRange
        {
            get
            {
                // Compares against the stored range. For example, if the controller still reports
                // start 100 and end 500, the stored range is returned; if it now reports end 600,
                // a new range is built and stored.
                if (this.timeRange.Start == this.compositeSessionController.StartTime &&
                    this.timeRange.End == this.compositeSessionController.EndTime)
                {
                    return this.timeRange;
                }

                return this.timeRange = new TimeRange(this.compositeSessionController.StartTime, this.compositeSessionController.EndTime);
            }
        }
        
        private readonly ISessionInstanceRegistry sessionInstanceRegistry;
        private readonly ICompositeSessionController compositeSessionController;

        private TypeWrapperCollection<LapWrapper, ILap, Api.Data.ILap> lapsWrapper;
        private TimeRange timebaseRange;
        private TimeRange timeRange;
    }
}
