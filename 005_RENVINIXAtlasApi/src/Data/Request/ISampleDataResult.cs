namespace RENVINIX.Atlas.Api.Data.Request
{

	/// <summary>
	/// Interface for a sample data request, invoking a sampled data request
	/// </summary>
	public interface ISampleDataResult
		: IDataResultBase
	{
		/// <summary>
		/// Gets or sets the request.
		/// </summary>
		ISampleRequest Request { get; set; }
	}
}
