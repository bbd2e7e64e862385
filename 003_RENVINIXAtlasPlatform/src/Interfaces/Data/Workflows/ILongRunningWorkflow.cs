/*
 * Takes inputs through ProcessRequest. The in modifier makes it contravariant, so a workflow for a
 * base type can accept derived inputs.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    interface ILongRunningWorkflow<in TInput>
    {
        void ProcessRequest(TInput input);
    }
}
