/*
 * Extends IParameter with a read-only Definition string, exposed through a getter only.
 */
using SELNEVO.Core;


namespace RENVINIX.Atlas.Api.Data.Parameters
{
	public interface IVirtualParameter
		: IParameter
	{
		string Definition
		{
			get;
		}
	}

}
