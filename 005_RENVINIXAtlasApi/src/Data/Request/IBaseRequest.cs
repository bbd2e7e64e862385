using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Parameters;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Api.Data.Request
{

	/// <summary>
	/// Interface for abstaining the base data request
	/// </summary>
	public interface IBaseRequest
	{
		/// <summary>
		/// Gets or sets the axis mapping instance.
		/// </summary>
		/// <value>
		/// The axis mapping instance.
		/// </value>
		IXAxisMappingInstance AxisMappingInstance
		{
			// Mapping used to turn x-axis positions into data positions for this request.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the <see cref="OCS.Core.CompositeSessionContainerKey"/>
		/// </summary>
		CompositeSessionContainerKey CompositeSessionContainerKey
		{
			// Container whose sessions the request reads.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the CompositeSessionKey
		/// </summary>
		CompositeSessionKey CompositeSessionKey
		{
			// Session within the container that the request targets.
			get;
			set;
		}


		/// <summary>
		/// Gets or sets the range of data being requested.
		/// </summary>
		/// <value>
		/// The <see cref="Atlas.Api.Data.DataRange" /> that is
		/// being requested
		/// </value>
		IDataRange DataRange
		{
			// Range to fetch. Changing it after the request is sent does not affect data already
			// returned.
			get;
			set;
		}

		/// <summary>
		/// Gets a unique identifier of the request. Must be unique relative to other IRequest instances.
		/// </summary>
		/// <value>
		/// The unique identifier.
		/// </value>
		Guid DataRequestId
		{
			// Separate from RequestId. It can be changed through UpdateDataRequestId, for example
			// to tie a request to an earlier one.
			get;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is a live request.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is live; otherwise, <c>false</c>.
		/// </value>
		bool IsLive
		{
			// Live requests follow incoming data. IParameterSetProvider also uses this flag to set
			// the axis parameters and the wash-out behaviour.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the parameter instance.
		/// </summary>
		/// <value>
		/// The parameter instance.
		/// </value>
		IParameterController ParameterInstance
		{
			// Parameter controller the request is made for.
			get;
			set;
		}

		/// <summary>
		/// Gets a unique identifier of the request. Must be unique relative to other IRequest instances.
		/// </summary>
		/// <value>
		/// The unique identifier.
		/// </value>
		long RequestId
		{
			// Changes only through AssignNextRequestId. This lets a newer request be told apart
			// from an older one for the same data.
			get;
		}

		/// <summary>
		/// Gets or sets a flag to use relative times. if set then GetData(....) will store and request the relative to the session, but will allow the UI to display it based on the display.
		/// </summary>
		bool UseRelativeTimes
		{
			// When set, times are stored and requested relative to the session start, and the
			// display maps them onto its own axis.
			get;
			set;
		}


		/// <summary>
		/// Assigns the next request id.
		/// </summary>
		void AssignNextRequestId();
		/// <summary>
		/// Updates the data request id.
		/// </summary>
		/// <param name="dataRequestId">The data request id.</param>
		void UpdateDataRequestId(Guid dataRequestId);
	}
}
