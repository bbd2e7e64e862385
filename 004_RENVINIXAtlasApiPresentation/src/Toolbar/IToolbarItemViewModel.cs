using System;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Toolbar
{
    /// <summary>
    /// Represents the viewmodel for a toolbar item which is allowed to exist as a child item
    /// of <see cref="IToolbarContainerViewModel"/>.  Only a single level of hierarchy is supported
    /// for toolbar items.
    /// </summary>
    public interface IToolbarItemViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the command.
        /// </summary>
        ICommand Command { get; }

        /// <summary>
        /// Gets the image.
        /// </summary>
        Uri Image { get; }

        /// <summary>
        /// Gets or sets whether the toolbar item is enabled.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the name of the toolbar item.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the name of the parent toolbar which contains this item.
        /// </summary>
        string ParentToolbarName { get; }

        /// <summary>
        /// Gets the source associated with the item.
        /// </summary>
        Guid SourceIdentifier { get; }

        /// <summary>
        /// Gets the tooltip content.
        /// </summary>
        string ToolTip { get; }
    }
}
