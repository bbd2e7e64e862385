using System;
using SELNEVO.Core;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Contains event information about a composite session compare graph mode changed event.
    /// </summary>
    public class SessionCompareModeArgs : EventArgs
    {
        /// <summary>
        /// initializes a new <see cref="RENVINIX.Atlas.Api.Data.Sessions.SessionCompareModeArgs" /> event.
        /// </summary>
        /// <param name="compositeSessionContainerKey">The composite session container key of the composite session that had it's graph mode changed.</param>
        /// <param name="compositeSessionKey">The composite session key of the composite session that had it's graph mode changed.</param>
        /// <param name="sessionCompareMode">The new graph mode.</param>
        /// <param name="lapId">The lap Id to sync the cursors to.</param>
        public SessionCompareModeArgs(CompositeSessionContainerKey compositeSessionContainerKey, CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode, int? lapId)
        {
            // The constructor does not set CompositeSessionInstanceIdentifier. It keeps its
            // default value until a caller assigns it through the public setter, which is unlike
            // the other properties here.
            CompositeSessionContainerKey = compositeSessionContainerKey;
            CompositeSessionKey = compositeSessionKey;
            SessionCompareMode = sessionCompareMode;
            // LapId may be null; when set, it names the lap the cursors are synced to. The class
            // is not sealed, so subclasses can extend it.
            LapId = lapId;
        }

        /// <summary>
        /// The composite session container key of the composite session that had it's graph mode changed
        /// </summary>
        public CompositeSessionContainerKey CompositeSessionContainerKey { get; private set; }

        /// <summary>
        /// The instance identifier of the composite session.
        /// </summary>
        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; set; }

        /// <summary>
        /// The composite session key of the composite session that had it's graph mode changed
        /// </summary>
        public CompositeSessionKey CompositeSessionKey { get; private set; }

        /// <summary>
        /// The lap Id to sync the cursors.
        /// </summary>
        public int? LapId { get; private set; }

        /// <summary>
        /// The new graph mode
        /// </summary>
        public SessionCompareMode SessionCompareMode { get; private set; }
    }
}
