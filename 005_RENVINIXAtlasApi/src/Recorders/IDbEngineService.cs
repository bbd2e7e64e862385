/*
 * Lists the available database engines.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IDbEngineService
    {
        IEnumerable<IDbEngine> GetDbEngines();
    }
}
