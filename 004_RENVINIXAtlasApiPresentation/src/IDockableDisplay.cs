using System.Collections.Generic;

using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation
{
    /// <summary>
    /// Interface for any view model that can have displays embedded inside of it, and undocked.
    /// </summary>
    public interface IDockableDisplay
    {
        /// <summary>
        /// Displays displayed in this viewmodel that will obviously not be able to close if the owning viewmodel is closed
        /// </summary>
        IList<string> DisplaysNotToClose { get; }

        /// <summary>
        /// The displays hosted inside this view model, which may be undocked from it.
        /// </summary>
        IList<IDisplayViewModel> NestedDisplays { get; }
    }
}
