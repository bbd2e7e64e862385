using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// Interface for the sample request
	/// </summary>
	public interface ISampleRequest
		: IBaseRequest
	{
		/// <summary>
		/// Gets or sets the set of parameters to be requested.
		/// </summary>
		/// <value>
		/// The parameter set.
		/// </value>
		IParameterSetController ParameterSet
		{
			// The parameters fetched together by this sample request.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the number of samples desired.
		/// </summary>
		/// <value>
		/// The sample count.
		/// </value>
		int? SampleCount
		{
			// Null means no count is given, so the implementation chooses the count.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the sample direction.
		/// </summary>
		/// <value>
		/// The sample direction.
		/// </value>
		SampleDirection SampleDirection
		{
			// Whether samples are taken before or after the data point.
			get;
			set;
		}

	}
}
