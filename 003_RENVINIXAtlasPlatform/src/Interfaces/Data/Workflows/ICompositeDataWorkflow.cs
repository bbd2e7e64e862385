/*
 * Chained stages for composite data requests. StartMetric returns the request that RetrieveData
 * takes, and RetrieveData also needs a session service. Its result passes through UpdateParameter
 * into StopMetric.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Workflows
{
    using RENVINIX.Atlas.Api.Data.Sessions;
    using Request;
    using RENVINIX.Atlas.Platform.Data.Request;

    internal interface ICompositeDataWorkflow
    {
        CompositeDataRequest StartMetric(CompositeDataRequest request);

        ICompositeDataResult RetrieveData(CompositeDataRequest request, ISessionService sessionService);

        ICompositeDataResult UpdateParameter(ICompositeDataResult results);

        void StopMetric(ICompositeDataResult results);
    }
}
