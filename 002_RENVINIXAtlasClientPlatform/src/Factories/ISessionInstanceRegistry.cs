using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Client.Platform.Sessions;
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Factories
{
    /// <summary>
    /// Factory of instances for session objects
    /// </summary>
    internal interface ISessionInstanceRegistry
    {
        /// <summary>
        /// Get a composite session
        /// </summary>
        /// <param name="compositeSessionController"></param>
        /// <returns></returns>
        ICompositeSession GetCompositeSession(ICompositeSessionController compositeSessionController);

        /// <summary>
        /// Get a composite session container
        /// </summary>
        /// <param name="compositeSessionContainerController"></param>
        /// <returns></returns>
        ICompositeSessionContainer GetCompositeSessionContainer(ICompositeSessionContainerController compositeSessionContainerController);

        /// <summary>
        /// Get a composite session container controller
        /// </summary>
        /// <param name="compositeSessionContainer"></param>
        /// <returns></returns>
        ICompositeSessionContainerController GetCompositeSessionContainerController(ICompositeSessionContainer compositeSessionContainer);

        /// <summary>
        /// Get a composite session controller
        /// </summary>
        /// <param name="compositeSession"></param>
        /// <returns></returns>
        ICompositeSessionController GetCompositeSessionController(ICompositeSession compositeSession);

        /// <summary>
        /// Get a composite session controller
        /// </summary>
        /// <param name="compositeSessionKey"></param>
        /// <returns></returns>
        ICompositeSessionController GetCompositeSessionController(CompositeSessionKey compositeSessionKey);

        /// <summary>
        /// Get a set of composite sessions
        /// </summary>
        /// <param name="compositeSessionsControllers"></param>
        /// <returns></returns>
        IEnumerable<ICompositeSession> GetCompositeSessions(IReadOnlyList<ICompositeSessionController> compositeSessionsControllers);

        /// <summary>
        /// Get a session
        /// </summary>
        /// <param name="sessionController"></param>
        /// <returns></returns>
        ISession GetSession(ISessionController sessionController);

        /// <summary>
        /// Get a set of sessions
        /// </summary>
        /// <param name="sessionControllers"></param>
        /// <returns></returns>
        IEnumerable<ISession> GetSessions(IReadOnlyList<ISessionController> sessionControllers);
    }
}
