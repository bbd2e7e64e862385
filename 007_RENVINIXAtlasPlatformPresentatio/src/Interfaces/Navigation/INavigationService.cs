/*
 * Navigates to a target identified only by a Guid.
 */
using System;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Navigation
{
    public interface INavigationService
    {
        void Navigate(Guid id);
    }
}
