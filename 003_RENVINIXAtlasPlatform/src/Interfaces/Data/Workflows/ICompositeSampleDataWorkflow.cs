/*
 * Four chained stages for composite sample requests. Unlike the composite data stages,
 * RetrieveData takes no session service, and StopMetric ends the chain by returning nothing.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Platform.Data.Request;
    using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

    internal interface ICompositeSampleDataWorkflow
    {
        CompositeSampleDataRequest StartMetric(CompositeSampleDataRequest request);

        ICompositeSampleDataResult RetrieveData(CompositeSampleDataRequest request);

        ICompositeSampleDataResult UpdateParameter(ICompositeSampleDataResult results);

        void StopMetric(ICompositeSampleDataResult results);
    }
}
