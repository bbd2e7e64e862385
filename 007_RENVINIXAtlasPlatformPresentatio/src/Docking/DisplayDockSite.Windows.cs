using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.CommandSignalHandlers;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics;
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
    /// The main dock site's share: it shows the loaded workbook's displays and adds those that
    /// AddDisplay, DuplicateDisplay and PasteDisplay ask for, on tabs, and the tool windows that
    /// ShowToolWindow asks for, docked at their default side. A tool window is known by its view
    /// type name, kept in its Description.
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
            displayContainer.SelectionChanged += HandleDisplaySelectionChanged;
            hostPanel = new DockPanel();
            hostPanel.Children.Add(displayContainer);
            Child = hostPanel;

            hostSubscriptions = new CompositeDisposable()
                .AddSubscriptionOnUiThread<AddDisplay>(signalBus, HandleAddDisplay)
                .AddSubscriptionOnUiThread<DuplicateDisplay>(signalBus, HandleDuplicateDisplay)
                .AddSubscriptionOnUiThread<PasteDisplay>(signalBus, HandlePasteDisplay)
                .AddSubscriptionOnUiThread<WorkbookLoaded>(signalBus, HandleWorkbookLoaded)
                .AddSubscriptionOnUiThread<WorkbookCreated>(signalBus, _ => ShowWorkbook(ServiceLocator.Resolve<IWorkbookService>().CurrentWorkbook))
                .AddSubscriptionOnUiThread<ShowToolWindow>(signalBus, HandleShowToolWindow)
                .AddSubscriptionOnUiThread<UpdateToolWindowView>(signalBus, HandleUpdateToolWindowView)
                .AddSubscriptionOnUiThread<SetToolWindowTitle>(signalBus, HandleSetToolWindowTitle);
        }

        /// <summary>
        /// The display on the selected tab is the active one.
        /// </summary>
        private void HandleDisplaySelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
        {
            if (eventArgs.OriginalSource != displayContainer)
            {
                return;
            }

            foreach (var viewModel in eventArgs.RemovedItems.OfType<TabItem>().Select(tab => (tab.Content as DockingWindow)?.DataContext).OfType<IDisplayViewModel>())
            {
                viewModel.IsActive = false;
            }

            if (displayContainer.SelectedWindow?.DataContext is IDisplayViewModel selected)
            {
                atlasDockSiteManager.ActivateDisplay(selected);
            }
        }

        /// <summary>
        /// The loaded workbook's displays replace those shown; then its load is complete and its
        /// sessions are loaded in the background with the parameters of its visible pages.
        /// </summary>
        private void HandleWorkbookLoaded(WorkbookLoaded signal)
        {
            ShowWorkbook(signal.Data);
            var workbookService = ServiceLocator.Resolve<IWorkbookService>();
            workbookService.SetWorkbookLoaded();
            ServiceLocator.Resolve<ISessionService>().ScheduleBackgroundWorkbookProcessing(signal.Data, workbookService.GetAllParametersOnVisiblePages());
        }

        /// <summary>
        /// The workbook's displays (none for a new one) replace those shown.
        /// </summary>
        private void ShowWorkbook(Api.Model.Workbook workbook)
        {
            foreach (var window in displayContainer.Windows)
            {
                (window.DataContext as IDisposable)?.Dispose();
            }

            displayContainer.Items.Clear();

            foreach (var display in workbook.Pages.SelectMany(page => page.Displays))
            {
                ShowDisplay(display);
            }
        }

        private void HandleAddDisplay(AddDisplay signal)
        {
            using (ServiceLocator.Resolve<IAtlasMetrics>().GetMetricTimer(MetricDefinitions.AddDisplay))
            {
                var page = GetPage(signal.Data.TargetPageIdentity);
                var display = ServiceLocator.Resolve<IModelController>().CreateDisplay(page.Identity, signal.Data.DisplayTypeName);
                // A new display is titled as the menu that offers it.
                display.Title = ServiceLocator.Resolve<IDisplayRegistry>().GetRegistration(signal.Data.DisplayTypeName)?.MenuRegistration?.Name ?? signal.Data.DisplayTypeName;
                AddDisplay(page, display);
            }
        }

        /// <summary>
        /// The copy goes on the page of the display it was made from.
        /// </summary>
        private void HandleDuplicateDisplay(DuplicateDisplay signal)
        {
            using (ServiceLocator.Resolve<IAtlasMetrics>().GetMetricTimer(MetricDefinitions.DuplicateDisplay))
            {
                var page = GetPage(signal.Data.ParentIdentity);
                AddDisplay(page, signal.Data.Clone(page.Identity));
            }
        }

        /// <summary>
        /// The pasted copy names the display or page it was pasted on; it goes on that page.
        /// </summary>
        private void HandlePasteDisplay(PasteDisplay signal)
        {
            var page = GetPage(signal.Data.ParentIdentity);
            signal.Data.ParentIdentity = page.Identity;
            AddDisplay(page, signal.Data);
        }

        private void AddDisplay(Api.Model.Page page, Api.Model.Display display)
        {
            if (ShowDisplay(display))
            {
                page.Displays.Add(display);
                ServiceLocator.Resolve<IWorkbookService>().SetWorkbookDirty();
            }
        }

        /// <summary>
        /// The page of that identity, or holding a display of that identity; without an identity
        /// the active page. Else the selected or first page; a workbook without pages gets one.
        /// </summary>
        private static Api.Model.Page GetPage(string identity)
        {
            var pageService = ServiceLocator.Resolve<IPageService>();
            var pages = pageService.GetAllPages();
            if (string.IsNullOrEmpty(identity))
            {
                identity = ServiceLocator.Resolve<IActiveDisplayManager>().GetActivePageScopeIdentity()?.Identity;
            }

            var page = pages.FirstOrDefault(p => p.Identity == identity || p.Displays.Any(d => d.Identity == identity))
                ?? pages.FirstOrDefault(p => p.IsSelected) ?? pages.FirstOrDefault();

            if (page == null)
            {
                page = new Api.Model.Page();
                page.Initialize(ServiceLocator.Resolve<IWorkbookService>().CurrentWorkbook.Identity);
                pageService.AddPage(page);
            }

            return page;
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
            // The display's tab is its title bar.
            ((TabItem)window.Parent).SetBinding(VisibilityProperty, new Binding(nameof(IDisplayViewModel.TitleBarVisible)) { Source = viewModel, Converter = new BooleanToVisibilityConverter() });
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
                    using (ServiceLocator.Resolve<IAtlasMetrics>().GetMetricTimer(MetricDefinitions.RemoveDisplay))
                    {
                        ServiceLocator.Resolve<IPageService>().GetPage(viewModel.Display.ParentIdentity)?.Displays.Remove(viewModel.Display);
                        ServiceLocator.Resolve<IWorkbookService>().SetWorkbookDirty();
                        viewModel.Dispose();
                    }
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
