namespace RENVINIX.Atlas.Api.Data.Request
{

	/// <summary>
	/// Interface for a data request, invoking a data request
	/// </summary>
	public interface IDataResult
		: IDataResultBase
	{
		/// <summary>
		/// Gets or sets the request.
		/// </summary>
		IRequest Request { get; set; }
	}
}
