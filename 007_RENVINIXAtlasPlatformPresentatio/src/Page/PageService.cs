/*
 * Manages the pages of whatever workbook the workbook service reports as current. Each call
 * resolves CurrentWorkbook again, so reads and changes follow a switch of workbook. Each change
 * edits the page or that workbook's Pages list and then raises PageUpdated with a matching action,
 * Activated, Added, Removed or Renamed. Lookups return the first match, or null when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Page;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Page
{
    internal class PageService : IPageService
    {
        private readonly IWorkbookService workbookService;

        public PageService(IWorkbookService workbookService)
        {
            this.workbookService = workbookService;
        }

        public event EventHandler<PageEventArgs> PageUpdated;

        /// <summary>
        /// Sets IsSelected to the flag, so passing false deselects the page yet still reports
        /// Activated; a null page is skipped and raises no event.
        /// </summary>
        public void ActivatePage(Api.Model.Page page, bool activate = true)
        {
            if (page == null)
            {
                return;
            }
            page.IsSelected = activate;
            PageUpdated?.Invoke(this, new PageEventArgs(page, PageEventAction.Activated));
        }

        /// <summary>
        /// Unlike activation and renaming, this has no null check.
        /// </summary>
        public void AddPage(Api.Model.Page page)
        {
            workbookService.CurrentWorkbook.Pages.Add(page);
            PageUpdated?.Invoke(this, new PageEventArgs(page, PageEventAction.Added));
        }

        public bool DisablePageSelection { get; set; }

        public IList<Api.Model.Page> GetAllPages()
        {
            return workbookService.CurrentWorkbook.Pages;
        }

        public Api.Model.Page GetPage(Guid pageGuid)
        {
            return workbookService.CurrentWorkbook.Pages.FirstOrDefault(p => p.Guid.Equals(pageGuid));
        }

        public Api.Model.Page GetPage(string identity)
        {
            return workbookService.CurrentWorkbook.Pages.FirstOrDefault(p => p.Identity.Equals(identity));
        }

        public Api.Model.Page GetPage(string identity, string parentIdentity)
        {
            // A page matches only if both Identity and ParentIdentity equal the arguments; Equals
            // is called on the page's values, so a page with a null Identity or ParentIdentity
            // throws when it is reached.
            return workbookService.CurrentWorkbook.Pages.FirstOrDefault(p => p.Identity.Equals(identity) && p.ParentIdentity.Equals(parentIdentity));
        }

        public void RemovePage(Api.Model.Page page)
        {
            // The result of Remove is ignored, so Removed is raised even when the page was not in
            // the list.
            workbookService.CurrentWorkbook.Pages.Remove(page);
            PageUpdated?.Invoke(this, new PageEventArgs(page, PageEventAction.Removed));
        }

        public void RenamePage(Api.Model.Page page, string newName)
        {
            if (page == null)
            {
                return;
            }
            page.Title = newName;
            PageUpdated?.Invoke(this, new PageEventArgs(page, PageEventAction.Renamed));
        }
    }
}
