using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Recorders
{
    using RENVINIX.Atlas.Api.Recorders;

    public interface IDbEngineRepository
    {
        /// <summary>
        /// Returns the db engine represented by the provided identifier. May return null if no such engine is found.
        /// </summary>
        IDbEngine GetDbEngineFromIdentifierOrDefault(string dbEngineIdentifier);

        /// <summary>
        /// Returns all db engines.
        /// </summary>
        IEnumerable<IDbEngine> GetDbEngines();
    }
}
