using RENVINIX.Atlas.Client.Platform.Parameters;
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// Services for operating on a session
    /// </summary>
    public interface ISessionService
    {
        /// <summary>
        /// Get a parameter
        /// </summary>
        /// <param name="key"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        ISessionParameter GetParameter(CompositeSessionKey key, string identifier);

        /// <summary>
        /// Get the parameters in a session
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        IReadOnlyList<ISessionParameter> GetParameters(CompositeSessionKey key);

        /// <summary>
        /// Get the parameter count in a session
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        int GetParametersCount(CompositeSessionKey key);
    }
}
