/*
 * Base contract for every parameter data adapter: an invalidation flag, an identifier and
 * disposal.
 */
using System;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
	internal interface IPdaAdapter : IDisposable
	{
		bool IsInvalidated { get; }
		string ParameterIdentifier { get; }
	}
}
