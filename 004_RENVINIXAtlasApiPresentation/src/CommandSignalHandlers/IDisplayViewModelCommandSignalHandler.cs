using System;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation.CommandSignalHandlers
{
    /// <summary>
    /// Mark a class as able to handle command result signals for DisplayViewModels.
    /// </summary>
    public interface IDisplayViewModelCommandSignalHandler : IDisposable
    {
        /// <summary>
        /// Connects this handler to a display view model so it handles that display's command
        /// results.
        /// </summary>
        void RegisterFor(IDisplayViewModel owner);
    }

}
