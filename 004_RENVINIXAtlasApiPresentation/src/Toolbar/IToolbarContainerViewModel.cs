using System.Collections.Generic;
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Presentation.Toolbar
{
    /// <summary>
    /// Represents the top level item in a set of nested toolbar items.  The viewmodel represents
    /// a single band of a toolbar as represented by the WPF ToolbarTray composition.
    /// </summary>
    public interface IToolbarContainerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the band.
        /// </summary>
        int Band { get; set; }

        /// <summary>
        /// Gets or sets the index within a band.
        /// </summary>
        int BandIndex { get; set; }

        /// <summary>
        /// Gets or sets whether the toolbar is visible.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Gets the unique name of the toolbar.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The child set of toolbar items.
        /// </summary>
        IEnumerable<IToolbarItemViewModel> ToolbarItems { get; }

        /// <summary>
        /// Adds the specified toolbar item to the toolbar.
        /// </summary>
        /// <param name="toolbarItem">The toolbar item.</param>
        void AddToolbar(IToolbarItemViewModel toolbarItem);
    }
}
