/*
 * Passes WPF SystemParameters screen metrics through the display-environment interface, reading
 * the live value on each access. The virtual-screen values span all monitors, so Left and Top can
 * be negative when a monitor sits left of or above the primary one.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using RENVINIX.Atlas.Api.Presentation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    [ExcludeFromCodeCoverage]
    internal sealed class DisplayEnvironmentInfoProvider : IDisplayEnvironmentInfoProvider
    {
        public double VirtualScreenHeight => SystemParameters.VirtualScreenHeight;

        public double VirtualScreenLeft => SystemParameters.VirtualScreenLeft;

        public double VirtualScreenTop => SystemParameters.VirtualScreenTop;

        public double VirtualScreenWidth => SystemParameters.VirtualScreenWidth;

        public double PrimaryScreenWidth => SystemParameters.PrimaryScreenWidth;

        public double PrimaryScreenHeight => SystemParameters.PrimaryScreenHeight;
    }
}
