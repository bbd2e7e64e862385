/*
 * Converts data-layer results, parameter controllers and session controllers into the client API's
 * display objects. ClientDataFactory and ClientParameterFactory share an
 * IParameterInstanceRegistry. That registry maps each parameter controller or parameter set
 * controller to one cached display wrapper, creating it on first lookup, and results and event
 * arguments are built around those wrappers. ClientSessionFactory does the same for composite
 * sessions through an ISessionInstanceRegistry. Each factory gets its registry in the constructor
 * and keeps it in a readonly field.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Client.Platform.Data;
using RENVINIX.Atlas.Client.Platform.Parameters;
using RENVINIX.Atlas.Client.Platform.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using DataData = RENVINIX.Atlas.Api.Data.Request;
using DataParameters = RENVINIX.Atlas.Api.Data.Parameters;
using DataSessions = RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Factories
{
    /// <summary>
    /// Wraps data results in client Result, CompositeResult and StatisticsResult objects, pairing
    /// each with a request that carries the display parameter or container resolved through the
    /// registry.
    /// </summary>
    internal sealed class ClientDataFactory : IClientDataFactory
    {
        public ClientDataFactory(IParameterInstanceRegistry parameterInstanceRegistry)
        {
            this.parameterInstanceRegistry = parameterInstanceRegistry;
        }

        /// <summary>
        /// Returns null for a null input. Otherwise the parameter set is resolved to its display
        /// container once, and each session's result is matched to the container parameter whose
        /// CompositeSessionKey equals that session key.
        /// </summary>
        public ICompositeResult CreateCompositeResult(ICompositeDataResult results)
        {
            if (results == null)
            {
                return null;
            }

            var parameterContainer = parameterInstanceRegistry.GetParameterContainer(results.Request.ParameterSet);

            var compositeResults = new Dictionary<CompositeSessionKey, IResult>();
            // The keys are copied to an array and walked from last to first, so the dictionary is
            // filled in the reverse of the source key order; Add throws if the same key comes up
            // twice.
            var keys = results.Results.Keys.ToArray();
            for (var i = keys.Length - 1; i >= 0; i--)
            {
                var sessionKey = keys[i];
                var result = results.Results[sessionKey];
                // FirstOrDefault gives null when no parameter in the container carries this
                // session key, and that null is passed into the result's request unchanged.
                var parameter = parameterContainer.Parameters.FirstOrDefault(x => x.CompositeSessionKey == sessionKey);

                // The third argument is typed IDisplayParameter, so this calls the static
                // overload, which uses the matched parameter as is with no registry lookup.
                compositeResults.Add(sessionKey, CreateResult(result.Result, result.Request, parameter));
            }

            return new CompositeResult(compositeResults, new CompositeRequest(results.Request, parameterContainer));
        }

        /// <summary>
        /// Same steps as the ICompositeDataResult overload, for sample-data results: a reverse key
        /// walk, a per-key parameter match and a CompositeRequest built from the request and its
        /// display container.
        /// </summary>
        public ICompositeResult CreateCompositeResult(ICompositeSampleDataResult results)
        {
            if (results == null)
            {
                return null;
            }

            var parameterContainer = parameterInstanceRegistry.GetParameterContainer(results.Request.ParameterSet);

            var compositeResults = new Dictionary<CompositeSessionKey, IResult>();
            var keys = results.Results.Keys.ToArray();
            for (var i = keys.Length - 1; i >= 0; i--)
            {
                var sessionKey = keys[i];
                var result = results.Results[sessionKey];
                var parameter = parameterContainer.Parameters.FirstOrDefault(x => x.CompositeSessionKey == sessionKey);

                compositeResults.Add(sessionKey, CreateResult(result.Result, result.Request, parameter));
            }

            return new CompositeResult(compositeResults, new CompositeRequest(results.Request, parameterContainer));
        }

        /// <summary>
        /// Returns null when there are no values, and otherwise hands the values, the request and
        /// the request's ParameterInstance to a three-argument overload.
        /// </summary>
        public IResult? CreateResult(ParameterValues? parameterValues, DataData.IBaseRequest request)
        {
            if (parameterValues == null)
            {
                return null;
            }

            return CreateResult(parameterValues, request, request.ParameterInstance);
        }

        public IResult? CreateResult(DataData.ISampleDataResult result)
        {
            if (result == null)
            {
                return null;
            }
            // A non-null result whose Result values are null still ends as null, because the
            // two-argument overload checks the values.
            return CreateResult(result.Result, result.Request);
        }
        public IResult? CreateResult(DataData.IDataResult result)
        {
            if (result == null)
            {
                return null;
            }
            return CreateResult(result.Result, result.Request);
        }

        /// <summary>
        /// Returns null for a null result. The request is read only through
        /// IDataStatisticsResultInternal: if result does not implement it, request is null,
        /// GetParameterContainer(null) returns null, and the StatisticsRequest is built from two
        /// nulls.
        /// </summary>
        public IStatisticsResult? CreateStatisticsResult(DataData.IDataStatisticsResult result)
        {
            if (result == null)
            {
                return null;
            }

            var request = (result as IDataStatisticsResultInternal)?.Request;

            var parameterContainer = parameterInstanceRegistry.GetParameterContainer(request?.Parameter);

            return new StatisticsResult(result, new StatisticsRequest(request, parameterContainer));
        }

        private IResult? CreateResult(ParameterValues parameterValues, DataData.IBaseRequest request, DataParameters.IParameterController parameterController)
        {
            // Returns the cached display parameter for this controller, creating and caching one
            // on first use; a null controller gives a null parameter in the request.
            var parameter = parameterInstanceRegistry.GetParameter(parameterController);

            return new Result(parameterValues, new Data.Request(request, parameter));
        }

        /// <summary>
        /// Used when the display parameter is already known, as in the composite loops, so the
        /// registry is not touched; parameter may be null here.
        /// </summary>
        private static IResult CreateResult(ParameterValues parameterValues, DataData.IBaseRequest request, IDisplayParameter parameter)
        {
            return new Result(parameterValues, new Data.Request(request, parameter));
        }

        private readonly IParameterInstanceRegistry parameterInstanceRegistry;
    }

    /// <summary>
    /// Turns parameter controller event arguments into client ParameterEventArgs through the same
    /// parameter registry as the data factory.
    /// </summary>
    internal sealed class ClientParameterFactory : IClientParameterFactory
    {
        public ClientParameterFactory(IParameterInstanceRegistry parameterInstanceRegistry)
        {
            this.parameterInstanceRegistry = parameterInstanceRegistry;
        }

        public ParameterEventArgs CreateParameterEventArgs(DataParameters.ParameterControllerEventArgs args)
        {
            // Both members are resolved through the registry, so subscribers get the same wrapper
            // instances that other lookups return; a null Parameter or ParameterSetController in
            // args becomes a null member.
            return new ParameterEventArgs(parameterInstanceRegistry.GetParameter(args.Parameter), parameterInstanceRegistry.GetParameterContainer(args.ParameterSetController));
        }

        private readonly IParameterInstanceRegistry parameterInstanceRegistry;
    }

    /// <summary>
    /// Hands out composite session and container wrappers from the session registry; its methods
    /// only forward to that registry or copy values from the arguments.
    /// </summary>
    internal sealed class ClientSessionFactory : IClientSessionFactory
    {
        public ClientSessionFactory(ISessionInstanceRegistry sessionInstanceRegistry)
        {
            this.sessionInstanceRegistry = sessionInstanceRegistry;
        }

        public CompositeSessionEventArgs CreateCompositeSessionEventArgs(DataSessions.ICompositeSessionController compositeSessionController, DataSessions.ICompositeSessionContainerController compositeSessionContainerController)
        {
            return new CompositeSessionEventArgs(CreateCompositeSession(compositeSessionController), CreateCompositeSessionContainer(compositeSessionContainerController));
        }

        public CompositeSessionEventArgs CreateCompositeSessionEventArgs(DataSessions.CompositeSessionControllerEventArgs args)
        {
            return CreateCompositeSessionEventArgs(args.CompositeSessionController, args.CompositeSessionContainerController);
        }

        public CompositeSessionUnloadedEventArgs CreateCompositeSessionUnloadedEventArgs(DataSessions.CompositeSessionRemovedEventArgs args)
        {
            // Built only from the identifiers and key copied out of args, with no registry lookup.
            return new CompositeSessionUnloadedEventArgs(args.CompositeSessionContainerInstanceIdentifier, args.CompositeSessionInstanceIdentifier, args.CompositeSessionKey);
        }

        public ICompositeSession? CreateCompositeSession(DataSessions.ICompositeSessionController controller)
        {
            return sessionInstanceRegistry.GetCompositeSession(controller);
        }

        public ICompositeSessionContainer? CreateCompositeSessionContainer(DataSessions.ICompositeSessionContainerController controller)
        {
            return sessionInstanceRegistry.GetCompositeSessionContainer(controller);
        }

        private readonly ISessionInstanceRegistry sessionInstanceRegistry;
    }

    /// <summary>
    /// Keeps one display object per controller. Parameters and parameter containers each have their
    /// own cache and their own lock, so a lookup of one kind never waits on the other.
    /// </summary>
    internal sealed class ParameterInstanceRegistry : IParameterInstanceRegistry
    {
        public void AddParameter(DataParameters.IParameterController controller, IDisplayParameter parameter)
        {
            lock (parameterLock)
            {
                // Add throws an ArgumentException if the controller is already cached, including
                // when an earlier GetParameter call created a wrapper for it, so a registration
                // has to come before any lookup of that controller.
                parameterCache.Add(controller, parameter);
            }
        }

        public void AddParameterContainer(DataParameters.IParameterSetController controller, IDisplayParameterContainer parameter)
        {
            lock (parameterContainerLock)
            {
                // The same duplicate rule as AddParameter applies: a container already created by
                // GetParameterContainer makes this throw.
                parameterContainerCache.Add(controller, parameter);
            }
        }

        public IDisplayParameter? GetParameter(DataParameters.IParameterController? parameterController)
        {
            if (parameterController == null)
            {
                return null;
            }

            IDisplayParameter? result;
            // The lookup and the insert happen under one lock, so two threads asking for the same
            // new controller share one wrapper; the second thread finds the entry the first one
            // added.
            lock (parameterLock)
            {
                if (parameterCache.TryGetValue(parameterController, out result))
                {
                    return result;
                }

                // Created only on a cache miss and then stored, so every later call for this
                // controller returns this same instance.
                result = new DisplayParameter(parameterController);
                parameterCache.Add(parameterController, result);
            }

            return result;
        }

        public IDisplayParameterContainer? GetParameterContainer(DataParameters.IParameterSetController? parameterSetController)
        {
            if (parameterSetController == null)
            {
                return null;
            }

            IDisplayParameterContainer? result;
            lock (parameterContainerLock)
            {
                if (parameterContainerCache.TryGetValue(parameterSetController, out result))
                {
                    return result;
                }

                // The container receives the registry itself, so its Parameters list is resolved
                // through this registry's parameter cache.
                result = new DisplayParameterContainer(parameterSetController, this);
                parameterContainerCache.Add(parameterSetController, result);
            }

            return result;
        }

        public IReadOnlyList<IDisplayParameterContainer> GetParameterContainers(IEnumerable<DataParameters.IParameterSetController> parameterSetControllers)
        {
            // Each controller goes through GetParameterContainer, so entries are cached wrappers
            // and a null controller becomes a null entry; a new list is built on every call.
            return parameterSetControllers.Select(GetParameterContainer).ToList();
        }

        public IReadOnlyList<IDisplayParameter> GetParameters(IEnumerable<DataParameters.IParameterController> parameterControllers)
        {
            // Same as GetParameterContainers for single parameters: cached wrappers in input
            // order, in a new list each call.
            return parameterControllers.Select(GetParameter).ToList();
        }

        /// <summary>
        /// Read and written here only while parameterLock is held.
        /// </summary>
        private readonly IDictionary<DataParameters.IParameterController, IDisplayParameter> parameterCache = new System.Collections.Concurrent.ConcurrentDictionary<DataParameters.IParameterController, IDisplayParameter>();

        private readonly IDictionary<DataParameters.IParameterSetController, IDisplayParameterContainer> parameterContainerCache = new System.Collections.Concurrent.ConcurrentDictionary<DataParameters.IParameterSetController, IDisplayParameterContainer>();

        private readonly object parameterContainerLock = new();

        private readonly object parameterLock = new();
    }
}
