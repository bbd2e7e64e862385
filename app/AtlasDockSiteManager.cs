using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Pages;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Interfaces;

namespace RENVINIX.Atlas.Client;

/// <summary>
/// Tracks the dock sites, which link themselves here when they are created, and keeps the
/// serialised layout of each window identity. The first dock site linked is the main window's, as
/// start-up creates no other before it; every later one is linked with it.
/// </summary>
internal sealed class AtlasDockSiteManager : IAtlasDockSiteManager
{
    private readonly List<IAtlasDockSite> dockSites = new();
    private readonly Dictionary<IAtlasDockSite, Guid> uniqueIdsByDockSite = new();
    private readonly ConcurrentDictionary<string, string> layoutsByWindowIdentity = new();

    public void LinkDockSite(IAtlasDockSite atlasDockSite)
    {
        // A display dock site links itself twice while it is constructed; it is tracked once.
        if (uniqueIdsByDockSite.ContainsKey(atlasDockSite))
        {
            return;
        }

        dockSites.FirstOrDefault()?.LinkDockSite(atlasDockSite);
        dockSites.Add(atlasDockSite);
        uniqueIdsByDockSite.Add(atlasDockSite, Guid.NewGuid());
    }

    public void UnlinkDockSite(IAtlasDockSite atlasDockSite)
    {
        if (!uniqueIdsByDockSite.Remove(atlasDockSite))
        {
            return;
        }

        dockSites.Remove(atlasDockSite);
        dockSites.FirstOrDefault()?.UnlinkDockSite(atlasDockSite);
    }

    public void NotifyDisplayDockSiteRemoved(IScopeIdentity scopeIdentity)
    {
        // The dock sites nested in the removed display go with it, and so does its layout.
        foreach (var dockSite in dockSites.OfType<IDisplayDockSite>().Where(d => d.ParentScopeIndentity == scopeIdentity.Identity).ToList())
        {
            UnlinkDockSite(dockSite);
        }

        layoutsByWindowIdentity.TryRemove(scopeIdentity.Identity, out _);
    }

    public DockSite GetMainDockSite() => dockSites.FirstOrDefault() as DockSite;

    public Guid GetMainDockSiteUniqueId() => dockSites.Count == 0 ? Guid.Empty : uniqueIdsByDockSite[dockSites[0]];

    public bool FindHostDevice(Guid uniqueId) => uniqueIdsByDockSite.ContainsValue(uniqueId);

    public void SetFloatingWindowTitle(Guid uniqueId, string title)
    {
        var dockSite = uniqueIdsByDockSite.FirstOrDefault(pair => pair.Value == uniqueId).Key as DependencyObject;
        var window = dockSite == null ? null : Window.GetWindow(dockSite);

        // The main window keeps its own title.
        if (window != null && window != Application.Current?.MainWindow)
        {
            window.Title = title;
        }
    }

    public void ActivateDisplay(IScopedActiveViewModel dataContext) => Activate(dataContext);

    public void ActivatePage(IScopedActiveViewModel pageViewModel) => Activate(pageViewModel);

    public bool CanCloseWithChildren(IScopedActiveViewModel viewModel) => viewModel.ShouldCloseWithChildren();

    public IEnumerable<IPageViewModel> GetAllPageViewModelsByUniqueId(Guid uniqueId) =>
        dockSites.Where(d => uniqueIdsByDockSite[d] == uniqueId).SelectMany(GetPages).ToList();

    public IEnumerable<IPageViewModel> GetActivePageGroupPages()
    {
        var activeGroup = dockSites.FirstOrDefault(d => GetPages(d).Any(p => p.IsActive)) ?? dockSites.FirstOrDefault();
        return activeGroup == null ? Enumerable.Empty<IPageViewModel>() : GetPages(activeGroup).ToList();
    }

    public IEnumerable<IPageViewModel> GetNonFloatingPageViewModels() => dockSites.SelectMany(GetPages).Where(p => !p.IsFloating).ToList();

    public IPageViewModel GetPage(IScopeIdentity pageScopeIdentity) =>
        dockSites.SelectMany(GetPages).FirstOrDefault(p => p.ScopeIdentity?.Identity == pageScopeIdentity.Identity);

    public void ClearCollection() => layoutsByWindowIdentity.Clear();

    public string GetSerialisedLayoutForWindow(string windowIdentity) =>
        layoutsByWindowIdentity.TryGetValue(windowIdentity, out var layout) ? layout : null;

    public void SetSerializedLayoutForWindow(string windowIdentity, string layout) => layoutsByWindowIdentity[windowIdentity] = layout;

    /// <summary>
    /// The layout names the windows by the identities of the source and its displays; the copy
    /// names the clone's instead, which each cloned display maps from its cloned identity.
    /// </summary>
    public string DuplicateSerialisedLayout(DisplayContainer sourceModel, DisplayContainer clonedModel)
    {
        var layout = GetSerialisedLayoutForWindow(sourceModel.Identity) ?? sourceModel.SerializedLayout;

        if (string.IsNullOrEmpty(layout))
        {
            return layout;
        }

        layout = layout.Replace(sourceModel.Identity, clonedModel.Identity);

        foreach (var display in Descendants(clonedModel))
        {
            var clonedIdentity = display.GetValue<string>(Display.ClonedIdentityPropertyName, null);

            if (!string.IsNullOrEmpty(clonedIdentity))
            {
                layout = layout.Replace(clonedIdentity, display.Identity);
            }
        }

        return layout;
    }

    private static IEnumerable<Display> Descendants(DisplayContainer container) =>
        container.Displays.SelectMany(display => new[] { display }.Concat(Descendants(display)));

    private static IEnumerable<IPageViewModel> GetPages(IAtlasDockSite dockSite) =>
        (dockSite as DockSite)?.Windows.Select(w => w.DataContext).OfType<IPageViewModel>() ?? Enumerable.Empty<IPageViewModel>();

    private void Activate(IScopedActiveViewModel viewModel)
    {
        var window = dockSites.OfType<DockSite>().SelectMany(d => d.Windows).FirstOrDefault(w => w.DataContext == viewModel);

        viewModel.IsSelected = true;
        viewModel.IsActive = true;
        window?.Focus();
    }
}
