/*
 * Declares the view model of a display. It builds on the scoped active view model with the Display
 * model, a background colour, a dialog provider and a parameter set provider. It also takes
 * composite session container and session controls, display properties, nested displays and window
 * context-menu items. Two events report a change of composite session container and changes to the
 * nested display list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Menu;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
  public interface IDisplayViewModel : IScopedActiveViewModel
  {
    AtlasColor BackgroundColor { get; set; }
    /// <summary>
    /// Raised with plain EventArgs when the composite session container changes.
    /// </summary>
    event EventHandler CompositeSessionContainerChanged;
    bool CanModifyWindowContextMenu { get; }
    ICompositeSessionContainerController CompositeSessionContainerController { get; }
    IDialogProvider DialogProvider { get; }
    Display Display { get; }
    string DisplayPropertiesViewName { get; set; }
    bool ForceRemove { get; set; }
    void ForceRefreshCalculatedParameters();
    string Key { get; set; }
    bool IsParameterSetSynchedWithSession { get; set; }
    IList<IDisplayViewModel> NestedDisplays { get; }
    /// <summary>
    /// Carries the standard collection-change arguments, so handlers can see which nested displays
    /// were added, removed or replaced.
    /// </summary>
    event EventHandler<NotifyCollectionChangedEventArgs> NestedDisplaysCollectionChanged;
    string ParameterPropertiesViewName { get; set; }
    IParameterSetProvider ParameterSetProvider { get; }
    bool TitleBarVisible { get; set; }
    IEnumerable<IContextMenuItemViewModel> GetPrimaryContextMenuItemsForWindow();
    IEnumerable<IContextMenuItemViewModel> GetSecondaryContextMenuItemsForWindow();
    /// <summary>
    /// Takes the container identifier and whether timeline visibility should be recalculated after
    /// the switch.
    /// </summary>
    void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerControllerInstanceIdentifier, bool shouldRecalculateTimelineVisibility);
    void SetCompositeSessionEnabled(CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isEnabled);
    /// <summary>
    /// Same as the overload above, but an implementation must assign the out flag before returning.
    /// </summary>
    void SetCompositeSessionEnabled(CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isEnabled, out bool modified);
    void SetParameterPropertiesToPrimaryForCompositeSessions();
    void SetDisplayProperties(IEnumerable<ModelProperty> properties);
    void ToggleLockedToAssociation();
    string XAxisMappingName { get; }
  }
}
