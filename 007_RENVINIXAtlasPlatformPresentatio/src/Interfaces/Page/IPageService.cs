using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Page
{
    public interface IPageService
    {
        /// <summary>
        /// Raised for page changes, with the action given in the event arguments.
        /// </summary>
        event EventHandler<PageEventArgs> PageUpdated;
        /// <summary>
        /// When activate is false the page is selected without being activated.
        /// </summary>
        void ActivatePage(Api.Model.Page page, bool activate = true);
        void AddPage(Api.Model.Page page);

        /// <summary>
        /// This is a switch to enable/disable the silent updating of the selected page (as opposed to firing the <see cref="PageService.PageUpdated"/>
        /// event with a 'Activated' event action). This flag allows updating of the currently selected page (when a page is renamed for instance) without
        /// firing a <see cref="ActivatePage(Api.Model.Page,bool)"/> event because the displays are not re-activated.
        /// </summary>
        bool DisablePageSelection { get; set; }
        /// <summary>
        /// GetPage can find a page by Guid, by identity, or by identity within a parent.
        /// </summary>
        IList<Api.Model.Page> GetAllPages();
        Api.Model.Page GetPage(Guid pageGuid);
        Api.Model.Page GetPage(string identity);
        Api.Model.Page GetPage(string identity, string parentIdentity);
        void RemovePage(Api.Model.Page page);
        /// <summary>
        /// Renaming is its own operation so the change can be announced through PageUpdated as a
        /// rename.
        /// </summary>
        void RenamePage(Api.Model.Page page, string newName);
    }
}
