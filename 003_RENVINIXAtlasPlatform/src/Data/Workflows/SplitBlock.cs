/*
 * A dataflow block that runs each input item through two transforms and posts the left result to
 * one buffer and the right result to another, so one source feeds two differently typed consumers.
 * The public constructor joins both functions into one that returns a tuple. The private
 * constructor wires an ActionBlock to two BufferBlocks and completes both buffers once the input
 * block's completion task has finished.
 */
using System;
using System.Threading.Tasks.Dataflow;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class SplitBlock<TInput, TOutputLeft, TOutputRight>
    {
        private readonly ActionBlock<TInput> input;
        private readonly BufferBlock<TOutputLeft> leftOutput;
        private readonly BufferBlock<TOutputRight> rightOutput;

        public SplitBlock(Func<TInput, TOutputLeft> leftTransform, Func<TInput, TOutputRight> rightTransform) : this(x => Tuple.Create<TOutputLeft, TOutputRight>(leftTransform(x), rightTransform(x)))
        {
        }

        private SplitBlock(Func<TInput, Tuple<TOutputLeft, TOutputRight>> combinedTransform)
        {
            // The lambda reads the buffer fields only when an item is processed, so assigning them
            // after this block is created is fine. The ActionBlock's default single-item
            // processing keeps both outputs in input order.
            input = new ActionBlock<TInput>(
                value =>
                    {
                        Tuple<TOutputLeft, TOutputRight> output = combinedTransform(value);
                        DataflowBlock.Post(leftOutput, output.Item1);
                        DataflowBlock.Post(rightOutput, output.Item2);
                    });

            leftOutput = new BufferBlock<TOutputLeft>();
            rightOutput = new BufferBlock<TOutputRight>();

            // ContinueWith without options also runs after a fault or cancellation, so both
            // outputs are completed normally in every case.
            input.Completion.ContinueWith(
                _ =>
                    {
                        leftOutput.Complete();
                        rightOutput.Complete();
                    });
        }

        public ITargetBlock<TInput> Input
        {
            get
            {
                return input;
            }
        }

        public ISourceBlock<TOutputLeft> LeftOutput
        {
            get
            {
                return leftOutput;
            }
        }

        public ISourceBlock<TOutputRight> RightOutput
        {
            get
            {
                return rightOutput;
            }
        }
    }
}
