/*
 * Exposes the engine list by forwarding to the engine repository, so callers get the repository's
 * own sequence.
 */
using RENVINIX.Atlas.Api.Recorders;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal class DbEngineService : IDbEngineService
    {
        private readonly IDbEngineRepository dbEngineRepository;

        public DbEngineService(IDbEngineRepository dbEngineRepository)
        {
            this.dbEngineRepository = dbEngineRepository;
        }
        
        public IEnumerable<IDbEngine> GetDbEngines()
        {
            return dbEngineRepository.GetDbEngines();
        }
    }
}
