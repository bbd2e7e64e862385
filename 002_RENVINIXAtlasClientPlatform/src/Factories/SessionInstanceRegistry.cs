/*
 * Maps API session controllers to client session objects, so each controller gets one client
 * object for the lifetime of the registry. Sessions, composite sessions and composite session
 * containers each have their own cache and their own lock. Lookup and creation happen together
 * under that lock, so two threads asking for the same controller get the same instance. Reverse
 * lookups scan a cache for a matching value. Composite sessions and containers are constructed
 * with the registry itself.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Client.Platform.Sessions;
using SELNEVO.Core;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Client.Platform.Factories
{
	internal sealed class SessionInstanceRegistry : ISessionInstanceRegistry
	{
		/// <summary>
		/// ConcurrentDictionary used through IDictionary: Add throws ArgumentException on a
		/// duplicate key, and the TryGetValue check made under the lock keeps that from happening.
		/// </summary>
		private readonly IDictionary<ICompositeSessionController, ICompositeSession> compositeSessionCache = new ConcurrentDictionary<ICompositeSessionController, ICompositeSession>();
		private readonly IDictionary<ICompositeSessionContainerController, ICompositeSessionContainer> compositeSessionContainerCache = new ConcurrentDictionary<ICompositeSessionContainerController, ICompositeSessionContainer>();
		private readonly object compositeSessionContainerLock = new object();
		private readonly object compositeSessionLock = new object();
		private readonly IDictionary<ISessionController, ISession> sessionCache = new ConcurrentDictionary<ISessionController, ISession>();
		private readonly object sessionLock = new object();

		public ICompositeSession GetCompositeSession(ICompositeSessionController compositeSessionController)
		{
			// A null controller returns null instead of reaching the cache, since
			// ConcurrentDictionary rejects null keys.
			if (compositeSessionController == null) return null;

			ICompositeSession compositeSession;
			// The check and the creation share one lock, so two callers cannot both miss and build
			// separate wrappers for one controller.
			lock (this.compositeSessionLock)
			{
				if (this.compositeSessionCache.TryGetValue(compositeSessionController, out compositeSession)) return compositeSession;
				compositeSession = new CompositeSession(compositeSessionController, this);
				this.compositeSessionCache.Add(compositeSessionController, compositeSession);
			}

			return compositeSession;
		}

		public ICompositeSessionContainer GetCompositeSessionContainer(ICompositeSessionContainerController compositeSessionContainerController)
		{
			if (compositeSessionContainerController == null) return null;

			ICompositeSessionContainer compositeSessionContainer;
			lock (this.compositeSessionContainerLock)
			{
				if (this.compositeSessionContainerCache.TryGetValue(compositeSessionContainerController, out compositeSessionContainer)) return compositeSessionContainer;
				compositeSessionContainer = new CompositeSessionContainer(compositeSessionContainerController, this);
				this.compositeSessionContainerCache.Add(compositeSessionContainerController, compositeSessionContainer);
			}

			return compositeSessionContainer;
		}

		public ICompositeSessionContainerController GetCompositeSessionContainerController(ICompositeSessionContainer compositeSessionContainer)
		{

			lock (this.compositeSessionContainerLock)
			{
				// Linear scan comparing values by reference. First throws
				// InvalidOperationException if this registry never produced the given container.
				KeyValuePair<ICompositeSessionContainerController, ICompositeSessionContainer> found = this.compositeSessionContainerCache.First(a => a.Value == compositeSessionContainer);
				return found.Key;
			}
		}

		public ICompositeSessionController GetCompositeSessionController(ICompositeSession compositeSession)
		{
			lock (this.compositeSessionLock)
			{
				KeyValuePair<ICompositeSessionController, ICompositeSession> found = this.compositeSessionCache.First(a => a.Value == compositeSession);
				return found.Key;
			}
		}

		public ICompositeSessionController GetCompositeSessionController(CompositeSessionKey compositeSessionKey)
		{
			lock (this.compositeSessionLock)
			{
				// Matches on the session's Key using the == that CompositeSessionKey defines.
				// Throws InvalidOperationException when no cached session has that key.
				KeyValuePair<ICompositeSessionController, ICompositeSession> found = this.compositeSessionCache.First(a => a.Value.Key == compositeSessionKey);
				return found.Key;
			}
		}

		public IEnumerable<ICompositeSession> GetCompositeSessions(IReadOnlyList<ICompositeSessionController> compositeSessionsControllers)
		{
			// Select is lazy, so sessions are looked up or created only as the sequence is
			// enumerated. Each enumeration repeats the lookups, but the cache returns the same
			// instances.
			return compositeSessionsControllers.Select(GetCompositeSession);
		}

		public ISession GetSession(ISessionController sessionController)
		{
			// Unlike the composite lookups, there is no null guard here. A null controller reaches
			// TryGetValue, which throws ArgumentNullException.
			ISession session;
			lock (this.sessionLock)
			{
				if (this.sessionCache.TryGetValue(sessionController, out session)) return session;
				session = new Session(sessionController);
				this.sessionCache.Add(sessionController, session);
			}

			return session;
		}

        public IEnumerable<ISession> GetSessions(IReadOnlyList<ISessionController> sessionControllers)
		{
			// Lazy in the same way as GetCompositeSessions.
			return sessionControllers.Select(GetSession);
		}
	}
}
