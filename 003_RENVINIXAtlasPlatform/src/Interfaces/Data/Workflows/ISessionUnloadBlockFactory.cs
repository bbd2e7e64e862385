/*
 * Mirrors ISessionLoadBlockFactory member for member: two transform shapes and a buffer, all
 * requiring execution options. It is a distinct type, so the unload pipeline can be given its own
 * implementation.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using System;
    using System.Threading.Tasks.Dataflow;

    internal interface ISessionUnloadBlockFactory
    {
        // transform
        IPropagatorBlock<T, T> CreateTransform<T>(Action<T> action, ExecutionDataflowBlockOptions blockOptions);

        // transform
        IPropagatorBlock<TIn, TOut> CreateTransform<TIn, TOut>(Func<TIn, TOut> func, ExecutionDataflowBlockOptions blockOptions);

        // buffer
        IPropagatorBlock<T, T> CreateBuffer<T>(ExecutionDataflowBlockOptions blockOptions);
    }
}
