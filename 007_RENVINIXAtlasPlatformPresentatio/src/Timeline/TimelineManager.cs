/*
 * When the bus reports that the system has initialised, this asks the timeline plugins to create
 * the timeline view. It then holds the first view handed to SetTimelineView.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Presentation.Timeline;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Timeline
{
	internal sealed class TimelineManager : ITimelineManager
	{
		private readonly ISignalBus signalBus;
		private readonly ITimelinePlugins timelinePlugins;

		public TimelineManager(ISignalBus signalBus, ITimelinePlugins timelinePlugins)
		{
			this.signalBus = signalBus;
			this.timelinePlugins = timelinePlugins;
			// The subscription is made in the constructor, so the signal is seen only if it
			// arrives after this manager exists.
			SubscribeToSignals();
		}

		public event EventHandler<TimelineViewChangedEventArgs> TimelineViewChanged;

		public ITimelineView TimelineView { get; private set; }

		public void SetTimelineView(ITimelineView view)
		{
			// Only the first non-null view is kept. Later calls return without raising
			// TimelineViewChanged.
			if (TimelineView != null)
			{
				return;
			}

			var oldView = TimelineView;
			TimelineView = view;

			TimelineViewChanged?.Invoke(this, new TimelineViewChangedEventArgs(oldView, TimelineView));
		}

		private void HandleSystemInitialised(SystemInitialised systemInitialisedSignal)
		{
			timelinePlugins.CreateTimelineView();
		}

		private void SubscribeToSignals()
		{
			signalBus.Subscribe<SystemInitialised>(HandleSystemInitialised);
		}
	}
}
