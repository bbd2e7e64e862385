/*
 * Produces IWorkQueue instances through a parameterless Create method.
 */
namespace RENVINIX.Atlas.Api.Work
{
    public interface IWorkQueueFactory
    {
        IWorkQueue Create();
    }
}
