/*
 * Event data carrying the menu registration that was just added; it is fixed at construction.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Menu
{
    public sealed class MenuItemRegisteredEventArgs : EventArgs
    {
        public MenuItemRegisteredEventArgs(IMenuRegistration menuRegistration)
        {
            MenuRegistration = menuRegistration;
        }

        public IMenuRegistration MenuRegistration { get; }
    }
}
