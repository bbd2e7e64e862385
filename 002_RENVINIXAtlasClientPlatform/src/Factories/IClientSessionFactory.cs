using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Client.Platform.Sessions;

namespace RENVINIX.Atlas.Client.Platform.Factories
{
    /// <summary>
    /// Factory methods for creating sessions
    /// </summary>
    internal interface IClientSessionFactory
    {
        /// <summary>
        /// Create a composite session event args
        /// </summary>
        /// <param name="compositeSessionController"></param>
        /// <param name="compositeSessionContainerController"></param>
        /// <returns></returns>
        CompositeSessionEventArgs CreateCompositeSessionEventArgs(ICompositeSessionController compositeSessionController, ICompositeSessionContainerController compositeSessionContainerController);

        /// <summary>
        /// Create a new composite session event args
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        CompositeSessionEventArgs CreateCompositeSessionEventArgs(CompositeSessionControllerEventArgs args);

        /// <summary>
        /// Create a new composite session unloaded event args
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        CompositeSessionUnloadedEventArgs CreateCompositeSessionUnloadedEventArgs(CompositeSessionRemovedEventArgs args);
    }
}
