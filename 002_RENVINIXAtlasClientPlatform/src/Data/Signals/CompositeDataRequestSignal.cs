/*
 * Carries a composite data request on the bus from its source. SignalRequestsManager handles it by
 * posting the underlying request to the composite data pipeline. Data and RequestInternal hold the
 * same object.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class CompositeDataRequestSignal : SourceSignalBase
	{
		#region Constructors

		internal CompositeDataRequestSignal(Guid sourceId, ICompositeRequestInternal request) : base(sourceId)
		{
			Data = request;
			RequestInternal = request;
		}

		#endregion Constructors

		#region Properties

		public ICompositeRequest Data { get; }
		public override Guid SignalId { get; } = SignalIdentifiers.CompositeDataRequestSignalId;
		internal ICompositeRequestInternal RequestInternal { get; }

		#endregion Properties
	}
}
