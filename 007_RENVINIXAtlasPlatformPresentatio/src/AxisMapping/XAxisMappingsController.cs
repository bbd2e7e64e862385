/*
 * Owns the ordered list of x-axis mapping adapters and a lazily filled cache of mapping instances
 * per adapter and composite session container. The constructor puts a non-removable time-mode
 * adapter first as the default and subscribes to container-removal signals. It then seeds the
 * default mapping provider with the default adapter's container-less instance. Removals and any
 * adapter's ConfigurationChanged event rewrite the current workbook's XAxisMappings from the
 * adapter list and mark the workbook dirty, except removals made while loading from the model.
 * Cached instances are dropped when their adapter or their container is removed, and all cache
 * access goes through one lock.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.AxisMapping;
using RENVINIX.Atlas.Platform.Interfaces.AxisMapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    internal sealed class XAxisMappingsController : IXAxisMappingsController
    {
        #region Private Fields
        // Hard-coded symbolic compositeSessionContainerControllerId identifier for the NullXAxisMapping
        private static readonly CompositeSessionContainerIdentifier NullCompositeSessionContainerControllerId = CompositeSessionContainerIdentifier.Parse("{3051D37A-5D14-419B-99FE-FA7849A2FB15}");
        /// <summary>
        /// Returned for non-default adapters requested without a container; it is shared and never
        /// stored in the cache.
        /// </summary>
        private static readonly NullXAxisMappingInstance NullXAxisMapping = new NullXAxisMappingInstance();
        private readonly IDefaultXAxisMappingProvider defaultXAxisMappingProvider;
        private readonly ILogger logger;
        private readonly IWorkbookService workbookService;
        private readonly IXAxisMappingAdapterFactory xAxisMappingAdapterFactory;
        /// <summary>
        /// Guards only the instance cache; the adapter collection itself is not accessed under this
        /// lock.
        /// </summary>
        private readonly object xAxisMappingInstancesLock = new object();
        private readonly INotifyingCollection<IXAxisMappingAdapter> xAxisMappingAdapters;
        private readonly IXAxisMappingFactory xAxisMappingFactory;
        private readonly IXAxisMappingInstanceFactory xAxisMappingInstanceFactory;
        /// <summary>
        /// The key pairs the adapter's instance id with the container's instance id, so one adapter
        /// gets a separate instance for each container.
        /// </summary>
        private readonly IDictionary<XAxisMappingInstanceKey, IXAxisMappingInstance> xAxisMappingInstances;
        private readonly IXAxisMappingRegistrations xAxisMappingRegistrations;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// True only inside LoadMappingsFromModel, so the removals done there do not overwrite the
        /// workbook list being loaded.
        /// </summary>
        private bool loadingFromModel;
        /// <summary>
        /// Shared by all registrations and never reset here; e.g. adding "Foo" then "Bar" yields
        /// names "Foo1" and "Bar2".
        /// </summary>
        private int xAxisMappingsCreated = 1;
        #endregion
        #region Constructors
        public XAxisMappingsController(IXAxisMappingFactory xAxisMappingFactory, 
            IXAxisMappingAdapterFactory xAxisMappingAdapterFactory,
            IXAxisMappingInstanceFactory xAxisMappingInstanceFactory,
            ITimeModeMapping timeModeMapping,
            ITimeModeMappingRegistration timeModeMappingRegistration,
            ILogger logger,
            IWorkbookService workbookService,
            IXAxisMappingRegistrations xAxisMappingRegistrations,
            IDefaultXAxisMappingProvider defaultXAxisMappingProvider, ISignalBus signalBus)
        {
            this.logger = logger;
            this.workbookService = workbookService;
            this.xAxisMappingFactory = xAxisMappingFactory;
            this.xAxisMappingAdapterFactory = xAxisMappingAdapterFactory;
            this.xAxisMappingInstanceFactory = xAxisMappingInstanceFactory;
            this.xAxisMappingAdapters = new NotifyingCollection<IXAxisMappingAdapter>();
            this.xAxisMappingRegistrations = xAxisMappingRegistrations;
            this.xAxisMappingInstances = new Dictionary<XAxisMappingInstanceKey, IXAxisMappingInstance>();
            this.defaultXAxisMappingProvider = defaultXAxisMappingProvider;

            // Added before anything else, so the default sits at index 0, and because it cannot be
            // removed it survives RemoveAllXAxisMappings and loading.
            var defaultXAxisMappingAdapter = AddXAxisMappingAdapter(timeModeMappingRegistration.UniqueId, 
                timeModeMapping, timeModeMappingRegistration.Name, canBeRemoved: false);
            disposables.AddSubscription(signalBus, (CompositeSessionContainerRemoved payload) => HandleCompositeSessionContainerRemoved(payload));
            this.DefaultXAxisMapping = defaultXAxisMappingAdapter;
            // Passing no container takes the default-adapter branch of GetXAxisMappingInstanceFor,
            // so this instance is cached under NullCompositeSessionContainerControllerId.
            this.defaultXAxisMappingProvider.DefaultXAxisMappingInstance = this.GetXAxisMappingInstanceFor(this.DefaultXAxisMapping, null);
        }
        #endregion
        #region IXAxisMappingsController Implementation
        public IXAxisMappingAdapter DefaultXAxisMapping { get; private set; }

        public INotifyingCollection<IXAxisMappingAdapter> XAxisMappings
        {
            get { return this.xAxisMappingAdapters; }
        }
        #endregion
        public void AddNewXAxisMappingFor(IXAxisMappingRegistration registration)
        {
            var newMapping = this.xAxisMappingFactory.CreateXAxisMapping(registration.UniqueId);
            // Post-increment: this mapping takes the current number and the next one gets the
            // number after it.
            var mappingId = this.xAxisMappingsCreated++;
            var newMappingName = $"{registration.Name}{mappingId}";
            this.AddXAxisMappingAdapter(registration.UniqueId, newMapping, newMappingName, canBeRemoved: true);
        }

        /// <summary>
        /// Matching is by reference, so an equal but different adapter object is not found and null
        /// is returned.
        /// </summary>
        public IXAxisMappingAdapter GetNextXAxisMapping(IXAxisMappingAdapter currentXAxisMappingAdapter)
        {
            var xAxisMappingsCount = this.xAxisMappingAdapters.Count;
            if (currentXAxisMappingAdapter == null || xAxisMappingsCount == 0)
            {
                return null;
            }

            for (int index = 0; index < xAxisMappingsCount; index++)
            {
                if (ReferenceEquals(this.xAxisMappingAdapters[index], currentXAxisMappingAdapter))
                {
                    // Wraps around: with three adapters, current at index 2 returns index 0 and
                    // current at index 0 returns index 1; with one adapter it returns itself.
                    if(index != xAxisMappingsCount - 1)
                    {
                        var nextXAxisMappingAdatper = this.xAxisMappingAdapters[++index];
                        return nextXAxisMappingAdatper;
                    }
                    else
                    {
                        return this.xAxisMappingAdapters[0];
                    }
                }
            }

            return null;
        }

        public IXAxisMappingInstance GetXAxisMappingInstanceFor(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController)
        {
            CompositeSessionContainerIdentifier compositeSessionContainerControllerInstanceId;
            if (compositeSessionContainerController != null)
            {
                compositeSessionContainerControllerInstanceId = compositeSessionContainerController.InstanceIdentifier;
            }
            else if (!ReferenceEquals(xAxisMapping, this.DefaultXAxisMapping))
            {
                // A non-default adapter has no container-less instance, so it gets the shared null
                // instance instead of a cached one.
                return NullXAxisMapping;
            }
            else
            {
                compositeSessionContainerControllerInstanceId = NullCompositeSessionContainerControllerId;
            }

            var key = new XAxisMappingInstanceKey(xAxisMapping.InstanceIdentifier, compositeSessionContainerControllerInstanceId);
            lock (this.xAxisMappingInstancesLock)
            {
                // Each key is created once through the factory; later calls return the same
                // instance until the adapter or its container is removed.
                if(!this.xAxisMappingInstances.ContainsKey(key))
                {
                    this.xAxisMappingInstances[key] = this.xAxisMappingInstanceFactory.Create(xAxisMapping, compositeSessionContainerController);
                }
                return this.xAxisMappingInstances[key];
            }
        }

        public void LoadMappingsFromModel(IList<XAxisMapping> xAxisMappings)
        {
            try
            {
                this.loadingFromModel = true;
                // Clears every removable adapter before loading; loadingFromModel keeps these
                // removals from saving over the workbook.
                this.RemoveAllXAxisMappings();

                // A null or empty list leaves only the default adapter; the finally block still
                // resets loadingFromModel.
                if (xAxisMappings == null || !xAxisMappings.Any())
                {
                    return;
                }

                foreach (var xAxisMapping in xAxisMappings)
                {
                    var registrationUniqueId = xAxisMapping.GetValue<Guid>("RegistrationUniqueId");
                    // Entries whose registration id is not currently registered are skipped
                    // without a log.
                    if (this.xAxisMappingRegistrations.RegisteredXAxisMappings.ContainsKey(registrationUniqueId))
                    {
                        var newXAxisMapping = this.xAxisMappingFactory.CreateXAxisMapping(registrationUniqueId);
                        // Only the first parameter input gets the stored identifier, so the
                        // created mapping must have at least one parameter input.
                        newXAxisMapping.ParameterInputs[0].ParameterIdentifier = xAxisMapping.GetValue<string>("ParameterIdentifier");
                        // Adapters built from the model are subscribed to ConfigurationChanged
                        // like new ones, but loading itself does not save.
                        this.AddXAxisMappingAdapterFromModel(newXAxisMapping, xAxisMapping);
                    }
                }
            }
            finally
            {
                this.loadingFromModel = false;
            }
        }

        public void RemoveAllXAxisMappings()
        {
            // The snapshot is taken because RemoveXAxisMapping changes the collection, which
            // cannot happen while it is being enumerated.
            var mappingsToRemove = this.XAxisMappings.Where(m => m.CanBeRemoved).ToList();

            foreach (var xAxisMappingAdapter in mappingsToRemove)
            {
                this.RemoveXAxisMapping(xAxisMappingAdapter.InstanceIdentifier);
            }
        }

        public void RemoveXAxisMapping(Guid instanceIdentifier)
        {
            // SingleOrDefault throws if two adapters share an instance identifier.
            var xAxisMapping = this.XAxisMappings.SingleOrDefault(x => x.InstanceIdentifier == instanceIdentifier);
            if (xAxisMapping == null)
            {
                // An unknown identifier is logged and ignored, while a known but non-removable one
                // throws below.
                this.logger.Error("Could not find X-axis mapping with specified instance identifer " + instanceIdentifier.ToString());
                return;
            }

            if(!xAxisMapping.CanBeRemoved)
            {
                throw new InvalidOperationException("Mapping '" + xAxisMapping.Name + "' is not removable");
            }
            this.xAxisMappingAdapters.Remove(xAxisMapping);

            // Unsubscribing stops later edits of the removed adapter from saving the workbook.
            xAxisMapping.ConfigurationChanged -= OnXAxisMappingConfigurationChanged;
            // Saved after removal from the list, so the rewritten workbook list no longer contains
            // this adapter.
            if (this.loadingFromModel == false) SaveConfiguration();
            lock (this.xAxisMappingInstancesLock)
            {
                // Drops this adapter's cached instances for every container; the lock is taken
                // again inside RemoveXAxisMappingInstancesByKey, which a Monitor allows on the
                // same thread.
                var keysToRemove = this.xAxisMappingInstances.Keys
                                   .Where(key => key.XAxisMappingInstanceId == xAxisMapping.InstanceIdentifier)
                                   .ToList();
                RemoveXAxisMappingInstancesByKey(keysToRemove);
            }
        }
        #region Private Methods
        private IXAxisMappingAdapter AddXAxisMappingAdapter(Guid registrationUniqueId, IXAxisMapping xAxisMapping, string name, bool canBeRemoved)
        {
            var adapter = this.xAxisMappingAdapterFactory.Create(registrationUniqueId, xAxisMapping, name, canBeRemoved);
            AddXAxisMappingAdapter(adapter);
            return adapter;
        }

        private void AddXAxisMappingAdapter(IXAxisMappingAdapter adapter)
        {
            this.xAxisMappingAdapters.Add(adapter);
            // Every added adapter is subscribed, so any configuration change rewrites the
            // workbook.
            adapter.ConfigurationChanged += OnXAxisMappingConfigurationChanged;
        }

        private void AddXAxisMappingAdapterFromModel(IXAxisMapping xAxisMapping, XAxisMapping xAxisMappingModel)
        {
            var adapter = this.xAxisMappingAdapterFactory.CreateFromModel(xAxisMapping, xAxisMappingModel);
            AddXAxisMappingAdapter(adapter);
        }

        private void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
        {
            // When a container goes away, its cached instances are dropped for every adapter, so a
            // later request creates fresh ones.
            var compositeSessionContainerControllerInstanceId = payload.Data.InstanceIdentifier;
            lock (this.xAxisMappingInstancesLock)
            {
                var keysToRemove = this.xAxisMappingInstances.Keys
                                   .Where(key => key.CompositeSessionContainerControllerInstanceId == compositeSessionContainerControllerInstanceId)
                                   .ToList();
                RemoveXAxisMappingInstancesByKey(keysToRemove);
            }
        }

        private void OnXAxisMappingConfigurationChanged(object sender, EventArgs e)
        {
            this.SaveConfiguration();
        }

        private void RemoveXAxisMappingInstancesByKey(IEnumerable<XAxisMappingInstanceKey> keysToRemove)
        {
            lock (this.xAxisMappingInstancesLock)
            {
                foreach (var key in keysToRemove)
                {
                    this.xAxisMappingInstances.Remove(key);
                }
            }
        }

        private void SaveConfiguration()
        {
            if (this.workbookService.CurrentWorkbook.XAxisMappings != null)
            {
                // The existing list is cleared and refilled with each adapter's model in list
                // order, default first.
                this.workbookService.CurrentWorkbook.XAxisMappings.Clear();
            }
            else
            {
                this.workbookService.CurrentWorkbook.XAxisMappings = new List<XAxisMapping>() { new XAxisMapping() };
            }
            foreach (var adapter in this.XAxisMappings)
            {
                this.workbookService.CurrentWorkbook.XAxisMappings.Add(adapter.XAxisMappingModel);
            }
            // Marks the workbook dirty so the changed mapping list is treated as unsaved.
            this.workbookService.SetWorkbookDirty();
        }
        #endregion
    }
}
