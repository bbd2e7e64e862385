/*
 * Carries the statistics result back onto the bus; its Data is IStatisticsResult, which exposes
 * only the originating request publicly.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class DataStatisticsResultSignal : SourceSignalBase
	{
		#region Constructors

		internal DataStatisticsResultSignal(Guid sourceId, IStatisticsResult result) : base(sourceId)
		{
			Data = result;
		}

		#endregion Constructors

		#region Properties

		public IStatisticsResult Data { get; }
		public override Guid SignalId => SignalIdentifiers.DataStatisticsResultSignalId;

		#endregion Properties
	}
}
