/*
 * Creates a progress reporter for session processing status updates.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface IProgressSessionProcessingStatusUpdateFactory
	{
		IProgressSessionProcessingStatusUpdate Create();
	}
}
