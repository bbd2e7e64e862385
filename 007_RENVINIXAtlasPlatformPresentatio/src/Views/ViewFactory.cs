/*
 * Builds registered views. It looks up the registration by name in the view registry, checks that
 * the requested type T can hold the registered view type, resolves the view from the component
 * resolver, sets its DataContext, and gives windows and dialogs an owner. One overload also
 * resolves the registered view model type, and the other uses the view model the caller supplies.
 * Neither overload throws on a missing or incompatible registration; both log an error and return
 * null.
 */
using System.Windows;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Views;

internal sealed class ViewFactory : IViewFactory
{
    private readonly IComponentResolver componentResolver;

    private readonly IViewRegistry viewRegistry;

    private readonly ILogger logger;

    public ViewFactory(IComponentResolver componentResolver, IViewRegistry viewRegistry, ILogger logger)
    {
        this.componentResolver = componentResolver;
        this.viewRegistry = viewRegistry;
        this.logger = logger;
    }

    public T CreateView<T>(string viewName, IWindow owner = null)
        where T : class, IView
    {
        T view = default;
        IViewRegistration registration = this.viewRegistry.GetRegistration(viewName);
        if (registration != null)
        {
            // Guards the cast on the next line, so a registered type that is not assignable to T
            // is logged and yields null instead of an InvalidCastException.
            if (typeof(T).IsAssignableFrom(registration.ViewType))
            {
                view = (T)this.componentResolver.Resolve(registration.ViewType);
                object viewModel = this.componentResolver.Resolve(registration.ViewModelType);
                view.DataContext = viewModel;
                SetOwner(view, owner);
            }
            else
            {
                this.logger.Error($"The expected view type: {typeof(T).Name} is not compatible with the registered type: {registration.ViewType}");
            }
        }
        else
        {
            this.logger.Error($"Failed to find registration for view: {typeof(T).Name}");
        }

        return view;
    }

    public T CreateView<T>(string viewName, IViewModel viewModel, IWindow owner = null)
        where T : class, IView
    {
        T view = default;
        IViewRegistration registration = this.viewRegistry.GetRegistration(viewName);
        if (registration != null)
        {
            if (typeof(T).IsAssignableFrom(registration.ViewType))
            {
                view = (T)this.componentResolver.Resolve(registration.ViewType);
                // The registered ViewModelType is not used here; the caller's view model becomes
                // the DataContext as given.
                view.DataContext = viewModel;
                SetOwner(view, owner);
            }
            else
            {
                this.logger.Error($"The expected view type: {typeof(T).Name} is not compatible with the registered type: {registration.ViewType}");
            }
        }
        else
        {
            this.logger.Error($"Failed to find registration for view: {typeof(T).Name}");
        }

        return view;
    }

    private static void SetOwner(IView view, IWindow owner)
    {
        // A view that is both an IWindow and an IDialogWindow only takes this first branch. The
        // owner is cast to the WPF Window class, so a null owner sets Owner to null and an owner
        // of any other type throws InvalidCastException.
        if (view is IWindow window)
        {
            window.Owner = (Window)owner;
            return;
        }

        if (view is IDialogWindow dialogWindow)
        {
            dialogWindow.Owner = (Window)owner;
        }
    }
}
