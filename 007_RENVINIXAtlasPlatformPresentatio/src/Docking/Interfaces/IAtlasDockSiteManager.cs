/*
 * Coordinates the application's dock sites and extends the serialised layout provider contract. It
 * activates displays and pages from their scoped view models and checks whether a view model can
 * close along with its children. It finds pages by unique id, scope identity, active page group or
 * non-floating state, and exposes the main dock site and its id. It also sets floating window
 * titles, links and unlinks dock sites, and is told when a display dock site is removed.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.Pages;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Workbooks;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Interfaces;

public interface IAtlasDockSiteManager : ISerialisedLayoutProvider
{
    void ActivateDisplay(IScopedActiveViewModel dataContext);
    void ActivatePage(IScopedActiveViewModel pageViewModel);
    bool CanCloseWithChildren(IScopedActiveViewModel viewModel);
    bool FindHostDevice(Guid uniqueId);
    IEnumerable<IPageViewModel> GetAllPageViewModelsByUniqueId(Guid uniqueId);
    IEnumerable<IPageViewModel> GetActivePageGroupPages();
    Guid GetMainDockSiteUniqueId();
    DockSite GetMainDockSite();
    IEnumerable<IPageViewModel> GetNonFloatingPageViewModels();
    IPageViewModel GetPage(IScopeIdentity pageScopeIdentity);
    void SetFloatingWindowTitle(Guid uniqueId, string title);
    void LinkDockSite(IAtlasDockSite atlasDockSite);
    void NotifyDisplayDockSiteRemoved(IScopeIdentity scopeIdentity);
    void UnlinkDockSite(IAtlasDockSite atlasDockSite);
}
