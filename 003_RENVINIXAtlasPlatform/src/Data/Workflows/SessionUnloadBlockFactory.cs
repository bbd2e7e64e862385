/*
 * Wraps construction of TPL Dataflow buffer and transform blocks behind an interface. Each factory
 * method returns the new block as an IPropagatorBlock built with the caller's options.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks.Dataflow;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    [ExcludeFromCodeCoverage]
    internal sealed class SessionUnloadBlockFactory : ISessionUnloadBlockFactory
    {
        public IPropagatorBlock<T, T> CreateBuffer<T>(ExecutionDataflowBlockOptions blockOptions)
        {
            return new BufferBlock<T>(blockOptions);
        }

        public IPropagatorBlock<TIn, TOut> CreateTransform<TIn, TOut>(Func<TIn, TOut> func, ExecutionDataflowBlockOptions blockOptions)
        {
            return new TransformBlock<TIn, TOut>(func, blockOptions);
        }

        public IPropagatorBlock<T, T> CreateTransform<T>(Action<T> action, ExecutionDataflowBlockOptions blockOptions)
        {
            // Adapts a void action into a pass-through transform: the action runs for its side
            // effect, then the same item is sent on, so an action step can sit in a chain of
            // transforms.
            return new TransformBlock<T, T>(t => {
                action(t);
                return t;
            }, blockOptions);
        }
    }
}
