/*
 * Carries a composite data result back onto the bus. SignalRequestsManager sends it, using the
 * pipeline result's Guid as source id; the internal constructor confines creation to this
 * assembly.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class CompositeDataResultSignal : SourceSignalBase
	{
		#region Constructors

		internal CompositeDataResultSignal(Guid sourceId, ICompositeResult result) : base(sourceId)
		{
			Data = result;
		}

		#endregion Constructors

		#region Properties

		public ICompositeResult Data { get; }
		public override Guid SignalId { get; } = SignalIdentifiers.CompositeDataResultSignalId;
		#endregion Properties
	}
}
