/*
 * Creates TPL Dataflow blocks behind IDataflowBlockFactory, so callers can build pipelines without
 * constructing blocks directly. Most overloads without options reuse one shared
 * ExecutionDataflowBlockOptions. By default those options allow as many parallel executions as the
 * machine has processors. The broadcast overloads without options use the library defaults
 * instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks.Dataflow;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    [ExcludeFromCodeCoverage]
    internal sealed class DataflowBlockFactory : IDataflowBlockFactory
    {
        /// <summary>
        /// Shared by every action, buffer and transform block created without explicit options; the
        /// constructor stores the given instance as is.
        /// </summary>
        private readonly ExecutionDataflowBlockOptions blockOptions;

        public DataflowBlockFactory()
            : this(new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = Environment.ProcessorCount
            })
        {
        }

        public DataflowBlockFactory(ExecutionDataflowBlockOptions blockOptions)
        {
            this.blockOptions = blockOptions;
        }

        #region IDataflowBlockFactory Members

        /// <summary>
        /// With the default options the action may run on several items at once, so it must
        /// tolerate concurrent calls.
        /// </summary>
        public ITargetBlock<T> CreateAction<T>(Action<T> action)
        {
            return CreateAction(action, blockOptions);
        }

        public ITargetBlock<T> CreateAction<T>(Action<T> action, ExecutionDataflowBlockOptions blockOptions)
        {
            return new ActionBlock<T>(action, blockOptions);
        }

        public IPropagatorBlock<T, T> CreateBroadcast<T>()
        {
            // The identity cloning function hands the same instance to every linked target.
            return new BroadcastBlock<T>(value => value);
        }

        public IPropagatorBlock<T, T> CreateBroadcast<T>(ExecutionDataflowBlockOptions executionOptions)
        {
            return new BroadcastBlock<T>(value => value, executionOptions);
        }

        public IPropagatorBlock<T, T> CreateBroadcast<T>(Func<T, T> cloningFunction)
        {
            return new BroadcastBlock<T>(cloningFunction);
        }

        public IPropagatorBlock<T, T> CreateBroadcast<T>(Func<T, T> cloningFunction, ExecutionDataflowBlockOptions executionOptions)
        {
            return new BroadcastBlock<T>(cloningFunction, executionOptions);
        }

        public IPropagatorBlock<T, T> CreateBuffer<T>()
        {
            return CreateBuffer<T>(blockOptions);
        }

        public IPropagatorBlock<T, T> CreateBuffer<T>(ExecutionDataflowBlockOptions blockOptions)
        {
            return new BufferBlock<T>(blockOptions);
        }

        /// <summary>
        /// Runs the action on the item and forwards that same item, so side-effect steps can sit
        /// inline in a pipeline.
        /// </summary>
        public IPropagatorBlock<T, T> CreateTransform<T>(Action<T> action)
        {
            return CreateTransform(action, blockOptions);
        }

        public IPropagatorBlock<T, T> CreateTransform<T>(Action<T> action, ExecutionDataflowBlockOptions blockOptions)
        {
            return new TransformBlock<T, T>(t =>
            {
                action(t);
                return t;
            }, blockOptions);
        }

        public IPropagatorBlock<TIn, TOut> CreateTransform<TIn, TOut>(Func<TIn, TOut> func)
        {
            return CreateTransform(func, blockOptions);
        }

        /// <summary>
        /// TransformBlock keeps output in input order by default, even when items are processed in
        /// parallel.
        /// </summary>
        public IPropagatorBlock<TIn, TOut> CreateTransform<TIn, TOut>(Func<TIn, TOut> func, ExecutionDataflowBlockOptions blockOptions)
        {
            return new TransformBlock<TIn, TOut>(func, blockOptions);
        }

        #endregion
    }
}
