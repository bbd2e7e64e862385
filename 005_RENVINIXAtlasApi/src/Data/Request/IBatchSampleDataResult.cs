using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// Holds the results of one batched sample request. The entries in Results correspond to the
	/// entries in Parameters.
	/// </summary>
	public interface IBatchSampleDataResult
	{
		/// <summary>
		/// Parameters requested
		/// </summary>
		IList<IParameterController> Parameters { get; }

		/// <summary>
		/// Results of request
		/// </summary>
		IList<IDataResultBase> Results { get; }

		/// <summary>
		/// Releases the lock taken by Lock. Every Lock must be matched by one Unlock, or later
		/// readers and writers will block.
		/// </summary>
		void Unlock();

		/// <summary>
		/// Must be held while reading or replacing Parameters and Results. The request that fills
		/// them runs on a background thread.
		/// </summary>
		void Lock();
	}
}
