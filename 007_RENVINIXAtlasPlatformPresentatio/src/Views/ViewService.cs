/*
 * Keeps a thread-safe table from view names to view and view-model types, and uses it to create
 * views, open windows, find them and close them. Every window it opens is owned by the host window
 * from the view registry. A name must be registered before any Create or Open call uses it, and an
 * unknown name makes the Create methods return null. Each opened window has WindowClosed hooked on
 * Closing, which unhooks itself, may detach the owner, disposes the view model and reactivates the
 * owner. CloseOpenViewModels queues its work on the dispatcher, while the lookup methods run on
 * the calling thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Interop;
using Autofac;
using Autofac.Core;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Services;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Views
{
    internal sealed class ViewService : LifetimeScopeServiceBase, IViewService
    {
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly IViewRegistry viewRegistry;
        /// <summary>
        /// Keyed by view name, and Register rejects duplicates, so each name maps to exactly one
        /// pair of types.
        /// </summary>
        private readonly ConcurrentDictionary<string, ViewRegistration> registrations = new ConcurrentDictionary<string, ViewRegistration>();

        public ViewService(ILifetimeScope lifetimeScope, IDispatcherSchedulerProvider schedulerProvider, IViewRegistry viewRegistry)
            : base(lifetimeScope)
        {
            this.schedulerProvider = schedulerProvider;
            this.viewRegistry = viewRegistry;
        }

        /// <summary>
        /// The work is queued on the dispatcher, so this returns before any window closes. Each
        /// owned window whose DataContext is a TViewModel accepted by the filter is closed,
        /// detached from its owner and then has its view model disposed.
        /// </summary>
        public void CloseOpenViewModels<TViewModel>(Predicate<TViewModel> filter) where TViewModel : class
        {
            this.schedulerProvider.Dispatcher.Schedule(
                () =>
                {
                    // A ToList is used, as the enumerable cannot be modified within the foreach loop.
                    foreach (var window in ((Window)this.viewRegistry.GetHostWindow()).OwnedWindows.OfType<Window>().Where(w => FilterViewModel(w.DataContext as TViewModel, filter)).ToList())
                    {
                        window.Close();
                        window.Owner = null;
                        (window.DataContext as IDisposable).TryDispose();
                    }
                });
        }

        public IEnumerable<TViewModel> GetOpenViewModels<TViewModel>()
        {
            // Returns a snapshot list, and owned windows whose DataContext is null or of another
            // type are skipped.
            return ((Window)this.viewRegistry.GetHostWindow()).OwnedWindows.OfType<Window>().Select(w => w.DataContext).OfType<TViewModel>().ToList();
        }

        public Window OpenOrActivateWindow(string viewName, params Parameter[] parameters)
        {
            Window window = null;

            // Matching is by exact view type, so a subclass window does not count and the first
            // match wins. An unknown name leaves the window null, so a new one is opened.
            if (this.registrations.TryGetValue(viewName, out ViewRegistration registration))
            {
                window = ((Window)this.viewRegistry.GetHostWindow()).OwnedWindows.OfType<Window>().FirstOrDefault(w => w.GetType() == registration.ViewType);
            }

            if (window != null)
            {
                window.ShowAndActivate();
            }
            else
            {
                window = this.OpenWindow(viewName, parameters);
            }

            return window;
        }

        public Window OpenWindow(string viewName, params Parameter[] parameters)
        {
            return this.OpenWindow(viewName, false, parameters);
        }

        public void OpenDialogWindow(string viewName, params Parameter[] parameters)
        {
            this.OpenWindow(viewName, true, parameters);
        }

        public void Register<TView, TViewModel>(string viewName) where TView : FrameworkElement where TViewModel : class
        {
            // TryAdd is atomic, so two concurrent registrations of one name cannot both succeed.
            if (!this.registrations.TryAdd(viewName, new ViewRegistration(typeof(TView), typeof(TViewModel))))
            {
                throw new ArgumentException("View name has been already registered.", nameof(viewName));
            }
        }

        public FrameworkElement CreateView(string viewName, params Parameter[] parameters)
        {
            return this.CreateView(viewName, true, parameters);
        }

        public FrameworkElement CreateView(string viewName, bool withViewModel, params Parameter[] parameters)
        {
            FrameworkElement view = null;

            if (this.registrations.TryGetValue(viewName, out ViewRegistration registration))
            {
                view = this.Create<FrameworkElement>(registration.ViewType, parameters);

                // The view and its view model receive the same parameters, and the view model
                // becomes the DataContext only when withViewModel is true.
                if (view != null && withViewModel)
                {
                    var viewModel = this.Create(registration.ViewModelType, parameters);
                    view.DataContext = viewModel;
                }
            }

            return view;
        }

        public T CreateViewModel<T>(string viewName, params Parameter[] parameters) where T : class
        {
            T viewModel = null;

            if (this.registrations.TryGetValue(viewName, out ViewRegistration registration))
            {
                return this.Create<T>(registration.ViewModelType, parameters);
            }

            return viewModel;
        }

        protected override IEnumerable<Type> GetRegisteredTypes()
        {
            // Yields two types per registration, view model first.
            return this.registrations.SelectMany(
                r => new[] { r.Value.ViewModelType, r.Value.ViewType });
        }

        private static bool FilterViewModel<TViewModel>(TViewModel viewModel, Predicate<TViewModel> filter)
        {
            return viewModel != null && filter(viewModel);
        }

        private Window OpenWindow(string viewName, bool isDialog, params Parameter[] parameters)
        {
            // The view is cast to Window, so this path needs a registered view type that derives
            // from Window.
            var window = (Window)this.CreateView(viewName, parameters);
            // Closing is hooked rather than Closed, so the cleanup runs while Owner is still set.
            window.Closing += this.WindowClosed;
            window.Owner = (Window)this.viewRegistry.GetHostWindow();

            if (isDialog)
            {
                window.ShowDialogAndActivate();
            }
            else
            {
                window.ShowAndActivate();
            }

            return window;
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            var window = (Window)sender;
            window.Closing -= this.WindowClosed;
            // The owner is saved before it may be cleared, so it can still be activated at the
            // end.
            var owner = window.Owner;

            // While a modal dialog is running on this thread, the owner link is left in place;
            // otherwise it is cleared.
            if (!ComponentDispatcher.IsThreadModal)
            {
                window.Owner = null;
            }

            (window.DataContext as IDisposable).TryDispose();

            if (owner != null)
            {
                owner.Activate();
            }
        }

        /// <summary>
        /// An immutable pair holding the view type and view-model type for one name.
        /// </summary>
        private sealed class ViewRegistration
        {
            public ViewRegistration(Type viewType, Type viewModelType)
            {
                this.ViewType = viewType;
                this.ViewModelType = viewModelType;
            }

            public Type ViewType { get; }

            public Type ViewModelType { get; }
        }
    }
}
