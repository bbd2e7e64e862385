/*
 * Contract for a display view model that is notified of active page, render permission, composite
 * session load, unload and container changes, cursor position, parameter and container changes and
 * session time range, and that reads and saves its own properties by name.
 */
using System;
using System.Runtime.CompilerServices;

using RENVINIX.Atlas.Client.Platform.Parameters;
using RENVINIX.Atlas.Client.Platform.Sessions;

namespace RENVINIX.Atlas.Client.Presentation.Displays
{
    interface IDisplayLetterViewModel
    {
        void OnActiveDisplayPageChanged(bool isActive);
        void OnCanRenderDisplayChanged(bool canRetrieve);
        void OnCompositeSessionContainerChanged();
        void OnCompositeSessionLoaded(CompositeSessionEventArgs args);
        void OnCompositeSessionUnLoaded(CompositeSessionUnloadedEventArgs args);
        void OnCursorDataPointChanged(ICompositeSession compositeSession);
        void OnParameterAdded(ParameterEventArgs args);
        void OnParameterContainerAdded(IDisplayParameterContainer parameterContainer);
        void OnParameterContainerRemoved(Guid instanceIdentifier);
        void OnParameterRemoved(ParameterEventArgs args);
        void OnSessionTimeRangeChanged(ICompositeSession compositeSession);

        /// <summary>
        /// With propertyName omitted, CallerMemberName makes the compiler pass the calling member's
        /// name, so a getter named Scale calling ReadProperty(1.0) passes "Scale" together with the
        /// default value 1.0.
        /// </summary>
        T ReadProperty<T>(T defaultValue, [CallerMemberName] string propertyName = "");
        void SaveProperty<T>(T value, [CallerMemberName] string propertyName = "");
    }
}
