/*
 * Carries the IResult built from a data pipeline result; the source id comes from the result tuple
 * in SignalRequestsManager.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class DataResultSignal : SourceSignalBase
	{
		#region Constructors

		internal DataResultSignal(Guid sourceId, IResult result) : base(sourceId)
		{
			Data = result;
		}

		#endregion Constructors

		#region Properties

		public IResult Data { get; }
		public override Guid SignalId => SignalIdentifiers.DataResultSignalId;
		#endregion Properties
	}
}
