/*
 * Holds the bindable state of one tree node. Each property setter goes through Set, which compares
 * the old and new values with Equals; only on a change does it store the value and call
 * NotifyPropertyChanged with that property's name. Children is a live collection created once with
 * the node, so a view can follow child nodes as they are added and removed. A new node starts
 * selectable, and every other state starts false or null.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using ActiproSoftware.Windows.Input;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    /// <summary>
    /// A node of a tree list: its name, icon, children and the tree states that the item adapter
    /// reads and writes. Every state change goes through NotifyPropertyChanged, so a subclass can
    /// follow it by overriding that method.
    /// </summary>
    public class TreeNodeViewModel : ITreeNodeViewModel, INotifyPropertyChanged
    {
        private DelegateCommand<object> defaultActionCommand;
        private ImageSource imageSource;
        private bool isDraggable;
        private bool isEditable;
        private bool isEditing;
        private bool isExpanded;
        private bool isLoading;
        /// <summary>
        /// This is the only state that starts true, so a new node can be selected unless a caller
        /// turns it off.
        /// </summary>
        private bool isSelectable = true;
        private bool isSelected;
        private string name;
        private object tag;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Get-only and created with the node. Callers change its contents but never replace the
        /// collection, so a binding to it stays valid.
        /// </summary>
        public ObservableCollection<ITreeNodeViewModel> Children { get; } = new ObservableCollection<ITreeNodeViewModel>();

        public DelegateCommand<object> DefaultActionCommand
        {
            get => this.defaultActionCommand;
            set => this.Set(ref this.defaultActionCommand, value, nameof(this.DefaultActionCommand));
        }

        public ImageSource ImageSource
        {
            get => this.imageSource;
            set => this.Set(ref this.imageSource, value, nameof(this.ImageSource));
        }

        public bool IsDraggable
        {
            get => this.isDraggable;
            set => this.Set(ref this.isDraggable, value, nameof(this.IsDraggable));
        }

        public bool IsEditable
        {
            get => this.isEditable;
            set => this.Set(ref this.isEditable, value, nameof(this.IsEditable));
        }

        public bool IsEditing
        {
            get => this.isEditing;
            set => this.Set(ref this.isEditing, value, nameof(this.IsEditing));
        }

        public bool IsExpanded
        {
            get => this.isExpanded;
            set => this.Set(ref this.isExpanded, value, nameof(this.IsExpanded));
        }

        public bool IsLoading
        {
            get => this.isLoading;
            set => this.Set(ref this.isLoading, value, nameof(this.IsLoading));
        }

        public bool IsSelectable
        {
            get => this.isSelectable;
            set => this.Set(ref this.isSelectable, value, nameof(this.IsSelectable));
        }

        public bool IsSelected
        {
            get => this.isSelected;
            set => this.Set(ref this.isSelected, value, nameof(this.IsSelected));
        }

        public string Name
        {
            get => this.name;
            set => this.Set(ref this.name, value, nameof(this.Name));
        }

        public object Tag
        {
            get => this.tag;
            set => this.Set(ref this.tag, value, nameof(this.Tag));
        }

        /// <summary>
        /// An empty property name tells the view that every property changed.
        /// </summary>
        public virtual void NotifyPropertyChanged(string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // Name may be null, and then so is this result.
            return this.Name;
        }

        private void Set<T>(ref T storage, T value, string propertyName)
        {
            // Equals(object, object) handles null on either side and compares boxed values. For
            // example, setting IsExpanded to true twice raises PropertyChanged only the first
            // time.
            if (Equals(storage, value))
            {
                return;
            }

            // The value is stored before the notification, so a handler that reads the property
            // sees the new value.
            storage = value;
            this.NotifyPropertyChanged(propertyName);
        }
    }
}
