/*
 * Runs delegates asynchronously on the WPF application's main dispatcher and returns a Task that
 * completes when they finish, carrying the function's result where there is one.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using JetBrains.Annotations;
using RENVINIX.Atlas.Api.Presentation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
	internal sealed class WpfDispatcherAdapter : IWpfDispatcherAdapter
	{
		public Task<T> DispatchAsync<T>([NotNull] Func<T> func)
		{
			return Application.Current.Dispatcher.InvokeAsync(func).Task;
		}

		[NotNull]
		public Task DispatchAsync([NotNull] Action action)
		{
			return Application.Current.Dispatcher.InvokeAsync(action).Task;
		}
	}
}
