/*
 * Connects the error filter plugins to the platform and opens one when a ShowErrorFilter signal
 * arrives. Initialise passes the injected plugins, the error filter group name and the plugin
 * manager to the base class. Each signal looks up the first enabled plugin in that group and shows
 * it while a metric timer runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
	internal sealed class AtlasErrorFilterPluginInitialiser : PluginInitialiserBase, IAtlasErrorFilterPluginInitialiser
	{
		private readonly IAtlasPluginManager atlasPluginManager;
		private readonly IAtlasMetrics metrics;
		private readonly ISignalBus signalBus;

		public AtlasErrorFilterPluginInitialiser(IAtlasPluginManager atlasPluginManager, IEnumerable<IAtlasErrorFilterPlugin> plugins, IAtlasMetrics metrics, ILogger logger, ISignalBus signalBus)
			: base(logger, plugins)
		{
			this.atlasPluginManager = atlasPluginManager;
			this.metrics = metrics;
			this.signalBus = signalBus;
			// The subscription is made at construction, so a signal can arrive before Initialise
			// has run; LaunchErrorFilter then finds no enabled plugin and returns.
			SubscribeToSignal();
		}

		public Priority InitialisationPriority
		{
			get { return Priority.Medium; }
		}
		public string InitialisationText
		{
			get { return PresentationResources.InitialisationTextAtlasErrorFilterPluginInitialiser; }
		}

		public InitialisationResult Initialise()
		{
			InitialisePlugins(PresentationResources.PluginManagerGroupErrorFilter, atlasPluginManager);

			return InitialisationResult.Success;
		}

		private void LaunchErrorFilter()
		{
			// The using block disposes the timer on both exits, so a launch that finds no plugin
			// is still timed.
			using (metrics.GetMetricTimer(MetricDefinitions.ErrorFilterDisplay))
			{
				// OfType drops group members of other types and FirstOrDefault takes the first, so
				// with several enabled only one is shown and with none the result is null.
				var errorFilter = atlasPluginManager.GetEnabledPlugins(PresentationResources.PluginManagerGroupErrorFilter).OfType<IAtlasErrorFilterPlugin>().FirstOrDefault();
				if (errorFilter == null)
				{
					return;
				}
				errorFilter.Show();
			}
		}

		private void SubscribeToSignal()
		{
			signalBus.Subscribe<ShowErrorFilter>(_ => LaunchErrorFilter());
		}
	}
}
