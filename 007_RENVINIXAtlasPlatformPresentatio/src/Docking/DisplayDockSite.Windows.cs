using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.CommandSignalHandlers;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Page;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Docking
{
    /// <summary>
    /// The main dock site's share: it adds the displays that AddDisplay asks for, on tabs, and the
    /// tool windows that ShowToolWindow asks for, docked at their default side. A tool window is
    /// known by its view type name, kept in its Description.
    /// </summary>
    public partial class DisplayDockSite
    {
        private CompositeDisposable hostSubscriptions;
        private ISignalBus signalBus;
        private DockPanel hostPanel;
        private ToolWindowContainer displayContainer;

        private void HostWindows()
        {
            signalBus = ServiceLocator.Resolve<ISignalBus>();
            displayContainer = new ToolWindowContainer();
            hostPanel = new DockPanel();
            hostPanel.Children.Add(displayContainer);
            Child = hostPanel;

            hostSubscriptions = new CompositeDisposable()
                .AddSubscriptionOnUiThread<AddDisplay>(signalBus, HandleAddDisplay)
                .AddSubscriptionOnUiThread<ShowToolWindow>(signalBus, HandleShowToolWindow)
                .AddSubscriptionOnUiThread<UpdateToolWindowView>(signalBus, HandleUpdateToolWindowView)
                .AddSubscriptionOnUiThread<SetToolWindowTitle>(signalBus, HandleSetToolWindowTitle);
        }

        /// <summary>
        /// The display goes on the page the signal names, else the active page, else the selected
        /// or first page; a workbook without pages gets one.
        /// </summary>
        private void HandleAddDisplay(AddDisplay signal)
        {
            var pageService = ServiceLocator.Resolve<IPageService>();
            var pages = pageService.GetAllPages();
            var pageIdentity = string.IsNullOrEmpty(signal.Data.TargetPageIdentity)
                ? ServiceLocator.Resolve<IActiveDisplayManager>().GetActivePageScopeIdentity()?.Identity
                : signal.Data.TargetPageIdentity;
            var page = pages.FirstOrDefault(p => p.Identity == pageIdentity) ?? pages.FirstOrDefault(p => p.IsSelected) ?? pages.FirstOrDefault();

            if (page == null)
            {
                page = new Api.Model.Page();
                page.Initialize(ServiceLocator.Resolve<IWorkbookService>().CurrentWorkbook.Identity);
                pageService.AddPage(page);
            }

            var display = ServiceLocator.Resolve<IModelController>().CreateDisplay(page.Identity, signal.Data.DisplayTypeName);
            display.Title = signal.Data.DisplayTypeName;

            if (ShowDisplay(display))
            {
                page.Displays.Add(display);
                ServiceLocator.Resolve<IWorkbookService>().SetWorkbookDirty();
            }
        }

        /// <summary>
        /// Creates the display's view and view model by its display name, with the command signal
        /// handlers (print, print preview) registered for the view model and disposed with it.
        /// False when no display of that name is registered.
        /// </summary>
        private bool ShowDisplay(Api.Model.Display display)
        {
            var displayFactory = ServiceLocator.Resolve<IDisplayFactory>();
            if (displayFactory.CreateViewModel(display.DisplayType) is not IDisplayViewModel viewModel)
            {
                return false;
            }

            viewModel.SetModel(display);
            viewModel.Initialise();

            var handlers = CreateCommandSignalHandlers(viewModel);
            ((INotifyOfDisposal)viewModel).Disposed += (sender, eventArgs) => handlers.ForEach(handler => handler.Dispose());

            var view = displayFactory.CreateDisplay(display.DisplayType);
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
            }

            var window = new ToolWindow { Description = DisplayType, DataContext = viewModel, Content = view };
            window.SetBinding(DockingWindow.TitleProperty, nameof(IDisplayViewModel.Title));
            AddWindow(displayContainer, window);
            atlasDockSiteManager.ActivateDisplay(viewModel);
            return true;
        }

        private static List<IDisplayViewModelCommandSignalHandler> CreateCommandSignalHandlers(IDisplayViewModel owner)
        {
            var componentResolver = ServiceLocator.Resolve<IComponentResolver>();
            var handlers = typeof(DisplayDockSite).Assembly.GetTypes()
                .Where(type => !type.IsAbstract && typeof(IDisplayViewModelCommandSignalHandler).IsAssignableFrom(type))
                .Select(type => (IDisplayViewModelCommandSignalHandler)componentResolver.Resolve(type))
                .ToList();

            handlers.ForEach(handler => handler.RegisterFor(owner));
            return handlers;
        }

        private void HandleShowToolWindow(ShowToolWindow signal)
        {
            var details = signal.Data;
            var window = FindToolWindow(details.ViewTypeName);

            if (window == null)
            {
                window = new ToolWindow { Description = details.ViewTypeName, Title = details.DefaultTitle };
                var container = new ToolWindowContainer();
                var dock = (Dock)details.DefaultDockPosition;

                if (dock is Dock.Left or Dock.Right)
                {
                    container.Width = details.DefaultWidth;
                }
                else
                {
                    container.Height = details.DefaultWidth;
                }

                DockPanel.SetDock(container, dock);
                hostPanel.Children.Insert(0, container);
                AddWindow(container, window);
            }

            window.Content = details.View;
            ((TabItem)window.Parent).IsSelected = true;
            signalBus.Send(new ToolWindowOpened(details.ViewTypeName));
        }

        private void HandleUpdateToolWindowView(UpdateToolWindowView signal)
        {
            var window = FindToolWindow(signal.Data.ViewTypeName);
            if (window != null)
            {
                window.Content = signal.Data.View;
            }
        }

        private void HandleSetToolWindowTitle(SetToolWindowTitle signal)
        {
            var window = FindToolWindow(signal.Data.Identity);
            if (window != null)
            {
                window.Title = signal.Data.Title;
            }
        }

        /// <summary>
        /// Closed tool windows are reported by their view type name and their empty containers
        /// removed; closed displays leave their page and are disposed.
        /// </summary>
        private void OnHostedWindowsClosed(IEnumerable<DockingWindow> windows)
        {
            if (hostSubscriptions == null)
            {
                return;
            }

            foreach (var window in windows)
            {
                if (window.Description != DisplayType)
                {
                    signalBus.Send(new ToolWindowClosed(window.Description));
                }
                else if (window.DataContext is IDisplayViewModel viewModel)
                {
                    ServiceLocator.Resolve<IPageService>().GetPage(viewModel.Display.ParentIdentity)?.Displays.Remove(viewModel.Display);
                    ServiceLocator.Resolve<IWorkbookService>().SetWorkbookDirty();
                    viewModel.Dispose();
                }
            }

            foreach (var container in hostPanel.Children.OfType<ToolWindowContainer>().Where(c => c != displayContainer && c.Items.Count == 0).ToList())
            {
                hostPanel.Children.Remove(container);
            }
        }

        private ToolWindow FindToolWindow(string viewTypeName) =>
            Windows.OfType<ToolWindow>().FirstOrDefault(window => window.Description == viewTypeName);

        private static void AddWindow(ToolWindowContainer container, DockingWindow window)
        {
            var tab = new TabItem { Content = window };
            tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(nameof(DockingWindow.Title)) { Source = window });
            container.Items.Add(tab);
            tab.IsSelected = true;
        }
    }
}
