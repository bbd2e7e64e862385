/*
 * Carries the IResult built from a sample pipeline result, so sample and data results share one
 * result shape.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data.Signals
{
	public sealed class SampleResultSignal : SourceSignalBase
	{
		#region Constructors

		internal SampleResultSignal(Guid sourceId, IResult result) : base(sourceId)
		{
			Data = result;
		}

		#endregion Constructors

		#region Properties

		public IResult Data { get; }
		public override Guid SignalId => SignalIdentifiers.SampleResultSignalId;

		#endregion Properties
	}
}
