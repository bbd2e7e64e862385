/*
 * Registry contract that maps display names to registrations binding view and view model types,
 * capabilities, menu and toolbar entries and property view models. Six of the eight Register calls
 * return an IDisplayRegistration.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Presentation.Displays;

public interface IDisplayRegistry
{
    IEnumerable<IDisplayRegistration> GetAllRegistrations();

    IDisplayRegistration GetRegistration(string displayName);

    IDisplayRegistration Register<TView, TViewModel>(string displayName);

    void Register(string displayName, Type view, Type viewModel);

    IDisplayRegistration RegisterCapabilities(string displayName, DisplayCapabilities displayCapabilities);

    /// <summary>
    /// The view model type must derive from DisplayPropertiesViewModelBase, and the compiler
    /// rejects any other type.
    /// </summary>
    IDisplayRegistration RegisterDisplayProperties<TViewModel>(string displayName) where TViewModel : DisplayPropertiesViewModelBase;

    IDisplayRegistration RegisterMenu(string displayName, string name,
        string description,
        string iconUri);

    IDisplayRegistration RegisterParameterProperties<TViewModel>(string displayName) where TViewModel : ParameterProperties.ISelectedParameterPropertiesViewModel;

    void RegisterPropertyViews(string displayName, Type displayPropertiesViewModel, Type parameterPropertiesViewModel = null);

    /// <summary>
    /// Unless iconOnly is passed as false, the toolbar entry is registered as icon only.
    /// </summary>
    IDisplayRegistration RegisterToolbar(string displayName, string name,
        string description,
        string iconUri, bool iconOnly = true);
}
