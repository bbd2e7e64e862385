/*
 * Single-parameter data request signal. The internal constructor keeps creation inside this
 * assembly, and RequestInternal exposes the API request that SignalRequestsManager posts to the
 * data pipeline.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class DataRequestSignal : SourceSignalBase
	{
		#region Constructors

		internal DataRequestSignal(Guid sourceId, IRequestInternal data) : base(sourceId)
		{
			RequestInternal = data;
			Data = data;
		}

		#endregion Constructors

		#region Properties

		public IRequest Data { get; }
		public override Guid SignalId => SignalIdentifiers.DataRequestSignalId;
		internal IRequestInternal RequestInternal { get; }

		#endregion Properties
	}
}
