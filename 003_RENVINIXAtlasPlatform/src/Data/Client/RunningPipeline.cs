/*
 * Generic class with two type parameters, an empty constructor and no state.
 */
using System.Threading.Tasks.Dataflow;

namespace RENVINIX.Atlas.Platform.Data.Client;

internal class RunningPipeline<TInput,TOutput>
{
    public RunningPipeline()
    {
    }
}
