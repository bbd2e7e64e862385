/*
 * Keeps a list of view registrations, guarded by a lock, together with a single host window
 * reference. RegisterView appends to the list under the lock. GetRegistration copies the list
 * under the same lock and searches the copy outside it, so name comparison does not hold the lock.
 * SetHostWindowOn makes a given window owned by the stored host, but only when that host is a WPF
 * Window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Views;

internal sealed class ViewRegistry : IViewRegistry
{
    private readonly IList<IViewRegistration> registrations = new List<IViewRegistration>();

    private readonly object registrationsLock = new object();

    private IWindow owner;

    public IWindow GetHostWindow() => this.owner;

    public IViewRegistration GetRegistration(string viewName)
    {
        IViewRegistration[] registrationsCopy;

        lock (this.registrationsLock)
        {
            registrationsCopy = this.registrations.ToArray();
        }

        // Names match ignoring case under the current culture; duplicates are not rejected, so the
        // earliest matching registration wins.
        return registrationsCopy.FirstOrDefault(r => string.Equals(r.ViewName, viewName, StringComparison.CurrentCultureIgnoreCase));
    }

    public void RegisterHostWindow(IWindow window)
    {
        this.owner = window;
    }

    public IViewRegistration RegisterView(string viewName, Type viewType, Type viewModelType)
    {
        ViewRegistration registration = new()
        {
            ViewName = viewName,
            ViewType = viewType,
            ViewModelType = viewModelType
        };

        lock (this.registrationsLock)
        {
            this.registrations.Add(registration);
        }

        return registration;
    }

    public void SetHostWindowOn(IWindow window)
    {
        if (window == null)
        {
            return;
        }

        if (this.owner is not Window windowOwner)
        {
            return;
        }

        try
        {
            window.Owner = windowOwner;
        }
        catch (InvalidOperationException)
        {
            // Can occur if the current owner has not yet been shown.
        }
    }
}
