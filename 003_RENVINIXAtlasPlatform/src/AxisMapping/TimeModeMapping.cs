/*
 * Plain time x-axis mapping: it takes no parameter inputs, offers no configuration view, and hands
 * out axes from the injected factory, a new one on each call.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Platform.Interfaces.AxisMapping;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal sealed class TimeModeMapping : DisposableBase, ITimeModeMapping
    {
        private static readonly IXAxisMappingParameterInput[] NoParameterInputs = new IXAxisMappingParameterInput[0];
        private readonly ITimeModeAxisFactory timeModeAxisFactory;

        public TimeModeMapping(ITimeModeAxisFactory timeModeAxisFactory)
        {
            this.timeModeAxisFactory = timeModeAxisFactory;
        }

        public event EventHandler ConfigurationChanged;

        public IXAxisMappingConfigurationView ConfigurationView => null;

        /// <summary>
        /// The shared empty array means ParameterInputs is never null; XAxisMappedDataSource
        /// rejects mappings that have no inputs.
        /// </summary>
        public IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs => NoParameterInputs;

        public IAxis GetAxis()
        {
            return this.timeModeAxisFactory.CreateAxis();
        }

        protected override void OnDisposeManagedResources()
        {
        }

        /// <summary>
        /// Time mode does no sample mapping, so any call throws NotSupportedException.
        /// </summary>
        public XAxisMappingOutput Map(IXAxisMappingInput input)
        {
            throw new NotSupportedException();
        }

        private void OnConfigurationChanged()
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
