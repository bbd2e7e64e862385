/*
 * Adapts the first block of a dataflow network to the long-running workflow interface, so a
 * request enters the network by being posted to that block.
 */
using System.Threading.Tasks.Dataflow;

using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class LongRunningDataflowWorkflow<TInput> : ILongRunningWorkflow<TInput>
    {
        private readonly ITargetBlock<TInput> startBlock;

        public LongRunningDataflowWorkflow(ITargetBlock<TInput> startBlock)
        {
            this.startBlock = startBlock;
        }

        public void ProcessRequest(TInput input)
        {
            startBlock.Post(input);
        }
    }
}
