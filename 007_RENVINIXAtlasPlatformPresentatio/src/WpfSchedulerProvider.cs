using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Threading;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using RENVINIX.Atlas.Api.Presentation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
	[ExcludeFromCodeCoverage]
	internal sealed class WpfSchedulerProvider : SchedulerProvider, IDispatcherSchedulerProvider
	{
		[NotNull]
		private readonly Lazy<IScheduler> backgroundDispatcher;

		[NotNull]
		private readonly Lazy<IScheduler> dispatcher;

		[NotNull]
		private readonly Lazy<DispatcherSynchronizationContext> immediateDispatcher;

		public WpfSchedulerProvider()
		{
			// These need to be done lazy due to the fact that Application.Current isn't necessarily null the moment this is constructed.
			this.backgroundDispatcher = new Lazy<IScheduler>(
				() =>
					// ReSharper disable once AssignNullToNotNullAttribute
					new DispatcherScheduler(Application.Current.Dispatcher, DispatcherPriority.Background));
			// Each Lazy captures the dispatcher at first access and keeps it for the provider's
			// lifetime.
			this.dispatcher = new Lazy<IScheduler>(
				() =>
					// ReSharper disable once AssignNullToNotNullAttribute
					new DispatcherScheduler(Application.Current.Dispatcher, DispatcherPriority.Normal));
			// Send is the highest dispatcher priority, so work posted through this context runs
			// ahead of Normal and Background work.
			this.immediateDispatcher = new Lazy<DispatcherSynchronizationContext>(()
				// ReSharper disable once AssignNullToNotNullAttribute
				=> new DispatcherSynchronizationContext(Application.Current.Dispatcher, DispatcherPriority.Send));
		}

		/// <summary>
		/// Only this property falls back when there is no application. Dispatcher and
		/// ImmediateDispatcher always read Application.Current.
		/// </summary>
		public IScheduler BackgroundDispatcher
		{
			get
			{
				if (Application.Current != null)
				{
					return this.backgroundDispatcher.Value;
				}

				// Fallback to default scheduler whenever there's no WPF dispatcher. e.g. console
				return Scheduler.Default;
			}
		}

		public IScheduler Dispatcher => this.dispatcher.Value;

		public DispatcherSynchronizationContext ImmediateDispatcher => this.immediateDispatcher.Value;
	}
}
