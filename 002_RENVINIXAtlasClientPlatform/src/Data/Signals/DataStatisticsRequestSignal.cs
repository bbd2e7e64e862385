/*
 * Statistics request signal. Data is typed IRequest, so public callers see only the parameter and
 * request id. RequestInternal exposes the IDataStatisticsRequest the manager posts to the
 * statistics pipeline.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class DataStatisticsRequestSignal : SourceSignalBase
	{
		#region Constructors

		internal DataStatisticsRequestSignal(Guid sourceId, IStatisticsRequestInternal request) : base(sourceId)
		{
			Data = request;
			RequestInternal = request;
		}

		#endregion Constructors

		#region Properties

		public IRequest Data { get; }
		public override Guid SignalId => SignalIdentifiers.DataStatisticsRequestSignalId;
		internal IStatisticsRequestInternal RequestInternal { get; }

		#endregion Properties
	}
}
