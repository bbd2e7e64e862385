/*
 * A narrower counterpart of IDataflowBlockFactory with only two transform shapes and a buffer.
 * Every method requires execution options, so no block can be built with default settings.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using System;
    using System.Threading.Tasks.Dataflow;

    internal interface ISessionLoadBlockFactory
    {
        // transform
        IPropagatorBlock<T, T> CreateTransform<T>(Action<T> action, ExecutionDataflowBlockOptions blockOptions);

        // transform
        IPropagatorBlock<TIn, TOut> CreateTransform<TIn, TOut>(Func<TIn, TOut> func, ExecutionDataflowBlockOptions blockOptions);

        // buffer
        IPropagatorBlock<T, T> CreateBuffer<T>(ExecutionDataflowBlockOptions blockOptions);
    }
}
