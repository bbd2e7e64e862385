using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Api.Data.Request
{

	/// <summary>
	/// The interface of an invokable data request
	/// </summary>
	public interface IRequest
		: IBaseRequest
	{
		/// <summary>
		/// Gets or sets the desired interval.
		/// </summary>
		/// <value>
		/// The desired interval.
		/// </value>
		double DesiredInterval
		{
			// Spacing between returned points that the requester wants, in axis units.
			get;
			set;
		}


		/// <summary>
		/// Gets or sets the flags.
		/// </summary>
		/// <value>
		/// The flags.
		/// </value>
		DataRequestFlags Flags
		{
			// Flags are bit values and may be combined, for example InterpolateBetweenSamples |
			// PartialRequest. None is 0.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the set of parameters to be requested.
		/// </summary>
		/// <value>
		/// The parameter set.
		/// </value>
		IParameterSetController ParameterSet
		{
			// The parameters fetched together by this request.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the partial sample to advance.
		/// </summary>
		/// <value>
		/// The partial sample to advance.
		/// </value>
		int PartialSampleToAdvance
		{
			// Number of samples to move forward on a partial request. It only has meaning when
			// Flags includes PartialRequest.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the sample mode.
		/// </summary>
		/// <value>
		/// The sample mode.
		/// </value>
		SampleMode SampleMode
		{
			// Chooses between time-based and sample-based retrieval.
			get;
			set;
		}

	}
}
