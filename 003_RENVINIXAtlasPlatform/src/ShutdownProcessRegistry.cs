/*
 * Keeps shutdown actions keyed by Guid and runs all of them when Shutdown is called. The
 * concurrent dictionary lets actions be registered and removed from any thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform
{
    internal sealed class ShutdownProcessRegistry : IShutdownProcessRegistryInternal, IShutdownProcessRegistry
    {
        private readonly ConcurrentDictionary<Guid, Action> actions;
        private readonly ILogger logger;

        public ShutdownProcessRegistry(ILogger logger)
        {
            this.logger = logger;
            actions = new ConcurrentDictionary<Guid, Action>();
        }

        public void Register(Guid key, Action action)
        {
            // A duplicate key is ignored: the first action registered under that key is kept, and
            // nothing is logged.
            if (actions.TryAdd(key, action))
            {
                logger.Trace("New action added to the application shutdown process registry.  Total count = {0}", actions.Count.ToString());
            }
        }

        public void Shutdown()
        {
            logger.Trace("Executing application shutdown processes.");

            // The actions run in parallel with no set order, and this call returns only after they
            // finish. An exception from any action is rethrown here inside an AggregateException,
            // and the closing trace is then skipped.
            Parallel.ForEach(actions.Values, action => action());

            logger.Trace("Shutting down application.");
        }

        public void Unregister(Guid key)
        {
            if (actions.TryRemove(key, out _))
            {
                logger.Trace("Action removed from the application shutdown process registry.  Total count = {0}", actions.Count.ToString());
            }
        }

        public IList<Action> GetAll()
        {
            return actions.Values.ToList();
        }
    }
}
