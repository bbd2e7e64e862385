/*
 * Holds the catalog of x-axis mapping types keyed by unique Guid and creates mapping objects from
 * it. The constructor asks every supplied plugin to register itself through
 * RegisterXAxisMappingType, so the catalog is complete before construction ends. A duplicate id is
 * logged as an error and the first registration is kept. CreateXAxisMapping resolves the
 * registered type through the component resolver, or logs and returns null for an unknown id. The
 * time-mode registration is exposed on its own and is not stored in the dictionary.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Platform.Interfaces.AxisMapping;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal sealed class XAxisMappingRegister : IXAxisMappingRegistrations, IXAxisMappingFactory, IXAxisMappingRegister
    {
        private readonly IComponentResolver componentResolver;
        private readonly ILogger logger;
        private readonly Dictionary<Guid, IXAxisMappingRegistration> registeredXAxisMappings;
        private readonly ITimeModeMappingRegistration timeModeMappingRegistration;

        public XAxisMappingRegister(IComponentResolver componentResolver, IEnumerable<IAtlasXAxisMappingPlugin> xAxisMappingPlugins, ITimeModeMappingRegistration timeModeMappingRegistration, ILogger logger)
        {
            this.componentResolver = componentResolver;
            this.timeModeMappingRegistration = timeModeMappingRegistration;
            this.logger = logger;

            // The dictionary must exist before the plugin loop, because each plugin calls back
            // into RegisterXAxisMappingType during it.
            this.registeredXAxisMappings = new Dictionary<Guid, IXAxisMappingRegistration>();

            foreach (var plugin in xAxisMappingPlugins)
            {
                plugin.RegisterXAxisMapping(this);
            }
        }

        public IReadOnlyDictionary<Guid, IXAxisMappingRegistration> RegisteredXAxisMappings => this.registeredXAxisMappings;

        public IXAxisMappingRegistration TimeModeMappingRegistration => this.timeModeMappingRegistration;

        public IXAxisMapping CreateXAxisMapping(Guid uniqueId)
        {
            if (this.registeredXAxisMappings.TryGetValue(uniqueId, out IXAxisMappingRegistration registration))
            {
                // Registration constrains T to IXAxisMapping, so the stored type implements that
                // interface and the resolved object can be cast to it.
                return (IXAxisMapping)this.componentResolver.Resolve(registration.XAxisMappingType);
            }
            this.logger.Error("Failed to find X axis mapping registered with unique ID \"" + uniqueId.ToString() + "\"");
            return null;
        }

        public void RegisterXAxisMappingType<T>(Guid uniqueId, string name) where T : IXAxisMapping
        {
            if (this.registeredXAxisMappings.ContainsKey(uniqueId))
            {
                this.logger.Error("Attempted to register X axis mapping \"" + name + "\" with duplicate unique ID \"" + uniqueId.ToString() + "\"");
            }
            else
            {
                var xAxisMappingType = typeof(T);
                this.logger.Trace("Registering type " + xAxisMappingType.Name + " as \"" + name + "\"");
                // Only the Type is stored here; a mapping object is built later, once for each
                // CreateXAxisMapping call.
                this.registeredXAxisMappings.Add(uniqueId, new XAxisMappingRegistration(name, uniqueId, xAxisMappingType));
            }
        }
    }

    /// <summary>
    /// Record of one registration, holding the display name, the id and the concrete type to
    /// resolve; its properties can only be set by the constructor.
    /// </summary>
    internal sealed class XAxisMappingRegistration : IXAxisMappingRegistration
    {
        public XAxisMappingRegistration(string name, Guid uniqueId, Type xAxisMappingType)
        {
            this.XAxisMappingType = xAxisMappingType;
            this.Name = name;
            this.UniqueId = uniqueId;
        }

        public string Name { get; private set; }
        public Guid UniqueId { get; private set; }
        public Type XAxisMappingType { get; private set; }
    }
}
