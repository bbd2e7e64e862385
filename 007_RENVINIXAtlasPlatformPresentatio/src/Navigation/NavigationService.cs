/*
 * Navigates by page Guid: the page service finds the page with that id and activates it, which
 * marks it selected and raises an Activated page update.
 */
using System;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Navigation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Page;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Navigation
{
    internal class NavigationService : INavigationService
    {
        private readonly IPageService pageService;

        public NavigationService(IPageService pageService)
        {
            this.pageService = pageService;
        }

        public void Navigate(Guid id)
        {
            var currentPage = pageService.GetPage(id);
            pageService.ActivatePage(currentPage);
        }
    }
}
