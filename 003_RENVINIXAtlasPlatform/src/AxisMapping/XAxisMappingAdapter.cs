/*
 * Wraps a mapping for the platform. It forwards axis creation, inputs and the configuration view
 * to the mapping, and owns a mapped data source built for it. Name, removability, registration
 * identifier and parameter identifier live in a model object under string keys. The public
 * constructors either start a new model from registration details or adopt an existing one, and
 * both chain to a private constructor that runs first. A configuration change from the mapping
 * copies the first input's identifier into the model and re-raises the event; disposing the
 * adapter disposes the mapping.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Interfaces.AxisMapping;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class XAxisMappingAdapter : DisposableBase, IXAxisMappingAdapter
    {
        private readonly IXAxisMapping xAxisMapping;

        public XAxisMappingAdapter(IXAxisMappedDataSourceFactory xAxisMappedDataSourceFactory, Guid registrationUniqueId, IXAxisMapping xAxisMapping, string name, bool canBeRemoved) : this(xAxisMappedDataSourceFactory, xAxisMapping)
        {
            // The setters below write into this model, so it must be created before them.
            XAxisMappingModel = new XAxisMapping();
            this.RegistrationUniqueId = registrationUniqueId;
            this.CanBeRemoved = canBeRemoved;
            this.Name = name;
        }

        public XAxisMappingAdapter(IXAxisMappedDataSourceFactory xAxisMappedDataSourceFactory, IXAxisMapping xAxisMapping, XAxisMapping xAxisMappingModel) : this(xAxisMappedDataSourceFactory, xAxisMapping)
        {
            this.XAxisMappingModel = xAxisMappingModel;
        }

        /// <summary>
        /// Runs before either public constructor body, so the model is not yet assigned here; each
        /// adapter gets a fresh instance identifier, even when it is rebuilt from a saved model.
        /// </summary>
        private XAxisMappingAdapter(IXAxisMappedDataSourceFactory xAxisMappedDataSourceFactory, IXAxisMapping xAxisMapping)
        {
            this.xAxisMapping = xAxisMapping;
            this.InstanceIdentifier = Guid.NewGuid();
            this.XAxisMappedDataSource = xAxisMappedDataSourceFactory.Create(this.xAxisMapping);
            xAxisMapping.ConfigurationChanged += this.OnXAxisMappingConfigurationChanged;
        }

        public event EventHandler ConfigurationChanged;

        public bool CanBeRemoved
        {
            // Values are read from the model, so an adapter built from a saved model reports what
            // was stored; a missing key gives false here and null for Name.
            get { return this.XAxisMappingModel.GetValue<bool>("CanBeRemoved", false); }
            private set { this.XAxisMappingModel.SetValue("CanBeRemoved", value); }
        }

        public IXAxisMappingConfigurationView ConfigurationView => this.xAxisMapping.ConfigurationView;

        public Guid InstanceIdentifier { get; }

        public string Name
        {
            get { return this.XAxisMappingModel.GetValue<string>("Name", null); }
            set { this.XAxisMappingModel.SetValue("Name", value); }
        }

        public IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs => this.xAxisMapping.ParameterInputs;

        public Guid RegistrationUniqueId
        {
            get { return this.XAxisMappingModel.GetValue<Guid>("RegistrationUniqueId"); }
            private set { this.XAxisMappingModel.SetValue("RegistrationUniqueId", value); }
        }

        public IXAxisMappedDataSource XAxisMappedDataSource { get; }

        public XAxisMapping XAxisMappingModel { get; }

        public IAxis GetAxis()
        {
            return this.xAxisMapping.GetAxis();
        }

        protected override void OnDisposeManagedResources()
        {
            this.xAxisMapping.Dispose();
        }

        private void OnXAxisMappingConfigurationChanged(object sender, EventArgs e)
        {
            // Assumes at least one parameter input; the model is updated before listeners hear of
            // the change.
            this.XAxisMappingModel.SetValue("ParameterIdentifier", this.ParameterInputs[0].ParameterIdentifier);
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
