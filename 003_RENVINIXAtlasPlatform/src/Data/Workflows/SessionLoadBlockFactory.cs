/*
 * Builds the dataflow library blocks used for session loading and returns them through the
 * propagator interface.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks.Dataflow;

using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    [ExcludeFromCodeCoverage]
    internal sealed class SessionLoadBlockFactory : ISessionLoadBlockFactory
    {
        public IPropagatorBlock<T, T> CreateBuffer<T>(ExecutionDataflowBlockOptions blockOptions)
        {
            return new BufferBlock<T>(blockOptions);
        }

        public IPropagatorBlock<TIn, TOut> CreateTransform<TIn, TOut>(Func<TIn, TOut> func, ExecutionDataflowBlockOptions blockOptions)
        {
            return new TransformBlock<TIn, TOut>(func, blockOptions);
        }

        /// <summary>
        /// Wraps an action as a pass-through transform. The action runs for its side effects on
        /// each item, and the same item is sent on, which suits steps that change a request in
        /// place.
        /// </summary>
        public IPropagatorBlock<T, T> CreateTransform<T>(Action<T> action, ExecutionDataflowBlockOptions blockOptions)
        {
            return new TransformBlock<T, T>(
                t =>
                {
                    action(t);
                    return t;
                }, blockOptions
            );
        }
    }
}
