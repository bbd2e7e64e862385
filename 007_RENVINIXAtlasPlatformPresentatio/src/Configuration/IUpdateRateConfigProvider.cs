using System;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// Gives the display refresh intervals chosen in the configuration and tells when they may
    /// have changed.
    /// </summary>
    internal interface IUpdateRateConfigProvider
    {
        event EventHandler<MaximumUpdateRateLevelChangedEventArgs> UpdateRateConfigurationChanged;

        MaximumUpdateInterval GetRefreshRates();
    }
}
