/*
 * Result counterpart of the composite sample request, sent by SignalRequestsManager with the
 * composite result that the client data factory builds.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class CompositeSampleResultSignal : SourceSignalBase
	{
		#region Constructors

		internal CompositeSampleResultSignal(Guid sourceId, ICompositeResult result) : base(sourceId)
		{
			Data = result;
		}

		#endregion Constructors

		#region Properties

		public ICompositeResult Data { get; }
		public override Guid SignalId => SignalIdentifiers.CompositeSampleResultSignalId;
		#endregion Properties
	}
}
