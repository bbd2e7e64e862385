/*
 * Reports a failed request to its owner: the owner id becomes the source id, the message goes to
 * the string-typed base, and RequestId names the failed request.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class RequestFailedSignal : SourceSignalBase<string>
	{
		#region Constructors

		internal RequestFailedSignal(Guid ownerId, Guid requestId, string message) : base(ownerId, message)
		{
			RequestId = requestId;
		}

		#endregion Constructors

		#region Properties

		public Guid RequestId { get; }
		public override Guid SignalId => SignalIdentifiers.RequestFailedSignalId;
		#endregion Properties
	}
}
