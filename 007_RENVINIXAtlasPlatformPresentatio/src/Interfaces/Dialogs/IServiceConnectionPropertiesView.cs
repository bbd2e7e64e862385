/*
 * A window and view that can navigate to a URI and exposes a Navigating event whose handler can
 * cancel the navigation.
 */
using System;
using System.Windows.Navigation;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IServiceConnectionPropertiesView : IWindow, IView
    {
        event NavigatingCancelEventHandler Navigating;
        void NavigateTo(Uri uri);
    }
}
