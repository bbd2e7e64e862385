using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    public sealed class SessionLoadingInProgress : SignalBase
    {
        /// <summary>
        /// References are stored as given. AssociateSessionSummaries keeps the passed enumerable,
        /// so a lazy sequence is evaluated again on every enumeration.
        /// </summary>
        public SessionLoadingInProgress(ISessionSummary sessionSummary, IEnumerable<ISessionSummary> associateSessionSummaries, CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, RecorderMappingModel recorderMappingModel,SessionLoadStrategy loadStrategy)
        {
            this.SessionSummary = sessionSummary;
            this.AssociateSessionSummaries = associateSessionSummaries;
            // The compositeSessionIdentifier parameter is exposed as SessionIdentifier.
            this.SessionIdentifier = compositeSessionIdentifier;
            // CompositeSessionContainerIdentifier and RecorderMappingModel have public setters, so
            // receivers can replace them after the signal is sent. The other properties are fixed.
            this.CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            this.RecorderMappingModel = recorderMappingModel;
            this.LoadStrategy = loadStrategy;
        }

        public IEnumerable<ISessionSummary> AssociateSessionSummaries { get; }

        /// <summary>
        /// Gets the composite session identifier.
        /// </summary>
        /// <value>
        /// The composite session identifier.
        /// </value>
        public CompositeSessionIdentifier SessionIdentifier { get; }

        /// <summary>
        /// Gets or sets the composite session container identifier.
        /// </summary>
        /// <value>
        /// The composite session container identifier.
        /// </value>
        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the recorder mapping model.
        /// </summary>
        /// <value>
        /// The recorder mapping model.
        /// </value>
        public RecorderMappingModel RecorderMappingModel { get; set; }

        /// <summary>
        /// Gets the session summary.
        /// </summary>
        public ISessionSummary SessionSummary { get; }

        /// <summary>
        /// Gets the load strategy.
        /// </summary>
        public SessionLoadStrategy LoadStrategy { get; }
    }
}
