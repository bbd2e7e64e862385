/*
 * Creates TPL Dataflow blocks for building pipelines: pass-through and mapping transforms,
 * buffers, broadcasts and terminal action blocks. Each kind has an overload that also takes
 * execution options, which carry settings such as maximum parallelism and bounded capacity.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using System;
    using System.Threading.Tasks.Dataflow;

    internal interface IDataflowBlockFactory
    {
        // transform
        IPropagatorBlock<T, T> CreateTransform<T>(Action<T> action);
        IPropagatorBlock<T, T> CreateTransform<T>(Action<T> action, ExecutionDataflowBlockOptions blockOptions);

        // transform
        IPropagatorBlock<TIn, TOut> CreateTransform<TIn, TOut>(Func<TIn, TOut> func);
        IPropagatorBlock<TIn, TOut> CreateTransform<TIn, TOut>(Func<TIn, TOut> func, ExecutionDataflowBlockOptions blockOptions);

        // buffer
        IPropagatorBlock<T, T> CreateBuffer<T>();
        IPropagatorBlock<T, T> CreateBuffer<T>(ExecutionDataflowBlockOptions blockOptions);

        // broadcast
        IPropagatorBlock<T, T> CreateBroadcast<T>();
        /// <summary>
        /// The cloning function has a T to T shape, the form TPL Dataflow's BroadcastBlock uses to
        /// copy each message for its targets.
        /// </summary>
        IPropagatorBlock<T, T> CreateBroadcast<T>(Func<T, T> cloningFunction);
        IPropagatorBlock<T, T> CreateBroadcast<T>(ExecutionDataflowBlockOptions executionOptions);
        IPropagatorBlock<T, T> CreateBroadcast<T>(Func<T, T> cloningFunction, ExecutionDataflowBlockOptions executionOptions);

        // action
        ITargetBlock<T> CreateAction<T>(Action<T> action);
        ITargetBlock<T> CreateAction<T>(Action<T> action, ExecutionDataflowBlockOptions blockOptions);
    }
}
