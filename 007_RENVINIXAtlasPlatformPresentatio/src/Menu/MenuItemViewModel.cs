/*
 * Holds the state of one menu entry as bindable properties, and every setter goes through Set, so
 * PropertyChanged is raised only when a value really changes. Command and SourceIdentifier are
 * fixed by the constructor, and the other properties can change later. Sub items live in one
 * observable collection. AddSubMenu is the only insert path, which keeps the collection sorted by
 * Index, and ClearSubMenus empties it. When the view calls OnSubMenuOpened, the call is passed on
 * as the SubMenuOpened event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Menu;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Menu
{
    /// <summary>
    /// One item of the main menu or of a context menu: its text, command, state and sub items.
    /// Sub items are kept in Index order. A main menu item shows the icon at Icon (a URI); a
    /// context menu item shows the image set through IContextMenuItemViewModel.Icon.
    /// </summary>
    internal sealed class MenuItemViewModel : IContextMenuItemViewModel
    {
        /// <summary>
        /// Only AddSubMenu inserts here, so the list stays ordered by Index; the TakeWhile search
        /// in AddSubMenu depends on that order.
        /// </summary>
        private readonly ObservableCollection<IMenuItemViewModel> menuItems = new ObservableCollection<IMenuItemViewModel>();
        private object commandParameter;
        private Uri icon;
        /// <summary>
        /// Backs the explicit IContextMenuItemViewModel.Icon and is separate from the Uri in icon,
        /// so a context menu image and a main menu icon never overwrite each other.
        /// </summary>
        private Image image;
        private int index;
        private string inputGestureText;
        private bool isCheckable;
        private bool isChecked;
        /// <summary>
        /// Starts enabled and visible, so a new item shows and can be clicked until told otherwise.
        /// </summary>
        private bool isEnabled = true;
        private bool isSeparator;
        private Visibility isVisible = Visibility.Visible;
        private string name;

        public MenuItemViewModel(string name, Guid sourceIdentifier, ICommand command, int index)
            : this(name, sourceIdentifier, command, null, index)
        {
        }

        /// <summary>
        /// A null commandParameter, as the shorter constructor passes, means the command gets no
        /// parameter.
        /// </summary>
        public MenuItemViewModel(string name, Guid sourceIdentifier, ICommand command, object commandParameter, int index)
        {
            this.name = name;
            this.SourceIdentifier = sourceIdentifier;
            this.Command = command;
            this.commandParameter = commandParameter;
            this.index = index;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler SubMenuOpened;

        /// <summary>
        /// Get-only with no change notification; the command is chosen once at construction.
        /// </summary>
        public ICommand Command { get; }

        public object CommandParameter
        {
            get => this.commandParameter;
            set => this.Set(ref this.commandParameter, value, nameof(this.CommandParameter));
        }

        public Uri Icon
        {
            get => this.icon;
            set => this.Set(ref this.icon, value, nameof(this.Icon));
        }

        /// <summary>
        /// Raises PropertyChanged with the name "Icon", the same name the Uri property uses, so
        /// listeners see one change name for either kind of icon.
        /// </summary>
        Image IContextMenuItemViewModel.Icon
        {
            get => this.image;
            set => this.Set(ref this.image, value, nameof(this.Icon));
        }

        public int Index
        {
            get => this.index;
            set => this.Set(ref this.index, value, nameof(this.Index));
        }

        public string InputGestureText
        {
            get => this.inputGestureText;
            set => this.Set(ref this.inputGestureText, value, nameof(this.InputGestureText));
        }

        public bool IsCheckable
        {
            get => this.isCheckable;
            set => this.Set(ref this.isCheckable, value, nameof(this.IsCheckable));
        }

        public bool IsChecked
        {
            get => this.isChecked;
            set => this.Set(ref this.isChecked, value, nameof(this.IsChecked));
        }

        public bool IsEnabled
        {
            get => this.isEnabled;
            set => this.Set(ref this.isEnabled, value, nameof(this.IsEnabled));
        }

        public bool IsSeparator
        {
            get => this.isSeparator;
            set => this.Set(ref this.isSeparator, value, nameof(this.IsSeparator));
        }

        public Visibility IsVisible
        {
            get => this.isVisible;
            set => this.Set(ref this.isVisible, value, nameof(this.IsVisible));
        }

        /// <summary>
        /// Hands out the live observable collection, so a bound view sees later inserts and clears.
        /// </summary>
        public IEnumerable<IMenuItemViewModel> MenuItems => this.menuItems;

        public string Name
        {
            get => this.name;
            set => this.Set(ref this.name, value, nameof(this.Name));
        }

        public Guid SourceIdentifier { get; }

        /// <summary>
        /// Inserts the sub item before the first one with a higher Index, so equal indices keep
        /// the order they were added in.
        /// </summary>
        public void AddSubMenu(IMenuItemViewModel subMenu)
        {
            if (subMenu == null)
            {
                return;
            }

            // With sub item indices 0, 1, 1, 3 and a new item of Index 1, TakeWhile counts 0, 1, 1
            // and stops at 3, so the item goes in at position 3, after the existing 1s.
            var position = this.menuItems.TakeWhile(x => x.Index <= subMenu.Index).Count();
            this.menuItems.Insert(position, subMenu);
        }

        public void AddSubMenus(IEnumerable<IMenuItemViewModel> subMenus)
        {
            // A null sequence throws here; null items inside it are skipped by AddSubMenu.
            foreach (var subMenu in subMenus)
            {
                this.AddSubMenu(subMenu);
            }
        }

        public void ClearSubMenus()
        {
            this.menuItems.Clear();
        }

        /// <summary>
        /// Called by the view when the sub menu of this item opens.
        /// </summary>
        public void OnSubMenuOpened()
        {
            this.SubMenuOpened?.Invoke(this, EventArgs.Empty);
        }

        private void Set<T>(ref T storage, T value, string propertyName)
        {
            // object.Equals handles null on either side, so setting a null value twice raises
            // nothing.
            if (Equals(storage, value))
            {
                return;
            }

            storage = value;
            // Raised after storing, so handlers that read the property get the new value.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
