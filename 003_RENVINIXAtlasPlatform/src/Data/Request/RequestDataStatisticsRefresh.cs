namespace RENVINIX.Atlas.Platform.Data.Request
{
    using System;
    using System.Collections.Generic;
    using Api.Data.Request;
    using Api.Signals;

    using Api.Core.Signals;
    /// <summary>
    /// Signal containing a collection of <see cref="IDataStatisticsRequest"/> that need to be fetched from test data
    /// </summary>
    internal sealed class RequestDataStatisticsRefresh : ISignal
    {
        public RequestDataStatisticsRefresh(
            IReadOnlyList<IDataStatisticsRequest> dataStatisticsRequests)
        {
            DataStatisticsRequests = dataStatisticsRequests;
        }

        public IReadOnlyList<IDataStatisticsRequest> DataStatisticsRequests { get; }

        /// <summary>
        ///     Gets the id of the signal
        /// </summary>
        public Guid SignalId => SignalIds.RequestDataStatisticsRefreshId;
    }
}
