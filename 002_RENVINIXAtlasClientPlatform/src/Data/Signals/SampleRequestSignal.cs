/*
 * Single-parameter sample request. SignalRequestsManager casts RequestInternal's API request to
 * ISampleDataRequest and posts it to the sample pipeline; Data and RequestInternal hold the same
 * object.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class SampleRequestSignal : SourceSignalBase
	{
		#region Constructors

		internal SampleRequestSignal(Guid sourceId, IRequestInternal request) : base(sourceId)
		{
			Data = request;
			RequestInternal = request;
		}

		#endregion Constructors

		#region Properties

		public IRequest Data { get; }
		public override Guid SignalId => SignalIdentifiers.SampleRequestSignalId;
		internal IRequestInternal RequestInternal { get; }

		#endregion Properties
	}
}
