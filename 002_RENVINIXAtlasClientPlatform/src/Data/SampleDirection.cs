/*
 * Which way a sample request steps: Next (the factory default) or Previous.
 */
namespace RENVINIX.Atlas.Client.Platform.Data
{
	public enum SampleDirection
	{
		Next,
		Previous
	}
}
