/*
 * Validates its properties on request and raises an event when validity changes.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IRaisesIsValidChanged
    {
        event EventHandler<ValueChangedEventArgs<bool>> IsValidChanged;
        void ValidateProperties();
    }
}
