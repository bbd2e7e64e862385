using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Presentation.Pages
{
    /// <summary>
    /// Represents a Page ViewModel.
    /// </summary>
    public interface IPageViewModel : IScopedActiveViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets or sets whether the Atlas Layout may modify the Window's ContextMenu for this page.
        /// </summary>
        bool CanModifyWindowContextMenu { get; set; }

        /// <summary>
        /// Gets the displays on the Page ViewModel.
        /// </summary>
        IList<IDisplayViewModel> Displays { get; }

        /// <summary>
        /// Gets or sets whether the page should be forced to remove
        /// </summary>
        bool ForceRemove { get; set; }

        /// <summary>
        /// Gets the associated Page object.
        /// </summary>
        Page Page { get; }

        /// <summary>
        /// Gets or sets the custom color a user wants to associate with this Page.  This value can be later used as
        /// a tint to other window chrome elements.
        /// </summary>
        AtlasColor SetColor { get; set; }
        
        /// <summary>
        /// Gets or sets the Tab colour.
        /// </summary>
        AtlasColor TabColour { get; set; }

        /// <summary>
        /// Gets or sets the TabTintColor.
        /// </summary>
        Color TabTintColor { get; set; }

        /// <summary>
        /// Switch the active Display within the Page.
        /// </summary>
        /// <param name="scopedActiveViewModel">The Display that will become the new Active Display</param>
        void ActivateDisplay(IScopedActiveViewModel scopedActiveViewModel);

        /// <summary>
        /// Apply layout options to the Page and all contained displays.
        /// </summary>
        void ApplyLayout();

        /// <summary>
        /// Gets the primary context menu items for the Window.
        /// </summary>
        /// <returns>
        /// The primary context menu items.
        /// </returns>
        IEnumerable<IContextMenuItemViewModel> GetPrimaryContextMenuItemsForWindow();

        /// <summary>
        /// Gets the secondary context menu items for the Window.
        /// </summary>
        /// <returns>
        /// The secondary context menu items.
        /// </returns>
        IEnumerable<IContextMenuItemViewModel> GetSecondaryContextMenuItemsForWindow();

        /// <summary>
        /// Sets the composite session container.
        /// Called when the selected composite session container has been changed.
        /// </summary>
        /// <param name="compositeSessionContainerInstanceIdentifier">The composite session container instance identifier.</param>
        void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier);

        /// <summary>
        /// Toggles the session enabled.
        /// Called when the session's enabled state has been changed.
        /// </summary>
        void ToggleSessionEnabled(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionKey compositeSessionKey, bool isEnabled);

        /// <summary>
        /// Sets a flag for the page if it has an active composite set with the selected composite session container.
        /// </summary>
        void SetActiveSetAssociation(bool enabled, int? setIndex);
    }
}
