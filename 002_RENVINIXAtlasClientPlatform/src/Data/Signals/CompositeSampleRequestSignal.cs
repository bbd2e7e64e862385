/*
 * Carries a composite sample request. Data and RequestInternal are the same object; the internal
 * view gives SignalRequestsManager the CompositeSampleDataRequest it posts to the composite sample
 * pipeline.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class CompositeSampleRequestSignal : SourceSignalBase
	{
		#region Constructors

		internal CompositeSampleRequestSignal(Guid sourceId, ICompositeRequestInternal request) : base(sourceId)
		{
			Data = request;
			RequestInternal = request;
		}

		#endregion Constructors

		#region Properties

		public ICompositeRequest Data { get; }
		public override Guid SignalId => SignalIdentifiers.CompositeSampleRequestSignalId;
		internal ICompositeRequestInternal RequestInternal { get; }

		#endregion Properties
	}
}
