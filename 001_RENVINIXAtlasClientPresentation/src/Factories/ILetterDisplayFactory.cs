/*
 * Registers view and view model types under a view name, and builds a UserControl for an envelope.
 */
using System;
using System.Windows.Controls;

using RENVINIX.Atlas.Client.Presentation.Displays;

namespace RENVINIX.Atlas.Client.Presentation.Factories
{
    interface ILetterDisplayFactory
    {
        UserControl CreateContent(DisplayEnvelopeViewModel envelopeViewModel);

        void RegisterTypes(string viewName, Type viewType, Type viewModeType);
    }
}
