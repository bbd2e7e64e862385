/*
 * Extension applied to a given recorder with a single ApplyTo call.
 */
namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecorderExtension
    {
        void ApplyTo(IRecorder recorder);
    }
}
