using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Menu;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Menu
{
    /// <summary>
    /// Builds context menu items for the view models, including one paste item per display that
    /// the clipboard service holds (displays copied with the Copy command).
    /// </summary>
    internal sealed class ContextMenuManager : IContextMenuManager
    {
        private const string PasteMenuText = "Paste";

        private readonly IClipboardService clipboardService;

        public ContextMenuManager(IClipboardService clipboardService)
        {
            this.clipboardService = clipboardService;
        }

        public IContextMenuItemViewModel CreateMenuItem(string name, bool isCheckable = false, ICommand command = null, object commandParameter = null, ImageSource imageSource = null)
        {
            return this.CreateMenuItem(name, null, isCheckable, command, commandParameter, imageSource);
        }

        /// <summary>
        /// isNameEditable is accepted for the callers' sake; the rename box of a menu comes from
        /// the dock site, not from these items.
        /// </summary>
        public IContextMenuItemViewModel CreateMenuItem(string name, string inputGestureText, bool isCheckable = false, ICommand command = null, object commandParameter = null, ImageSource imageSource = null, bool isNameEditable = false)
        {
            IContextMenuItemViewModel menuItem = new MenuItemViewModel(name, Guid.Empty, command, commandParameter, 0)
            {
                InputGestureText = inputGestureText,
                IsCheckable = isCheckable
            };

            if (imageSource != null)
            {
                menuItem.Icon = new Image { Source = imageSource };
            }

            return menuItem;
        }

        public IContextMenuItemViewModel CreateMenuSeparator()
        {
            return new MenuItemViewModel(string.Empty, Guid.Empty, null, 0) { IsSeparator = true };
        }

        public IList<IContextMenuItemViewModel> GeneratePasteDisplayContextMenuItemsFromClipboard(Action<Display> pasteDisplayAction)
        {
            return this.clipboardService.GetItemsOfType<Display>()
                .Select(display => this.CreateMenuItem(PasteMenuText + " " + display.Title, false, new DelegateCommand(() => pasteDisplayAction(display))))
                .ToList();
        }
    }
}
