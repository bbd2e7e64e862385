using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies when the system detects a change in the device's internet connection usage.
    /// </summary>
    /// <remarks>
    /// There is quite a lot of debate as to how reliable the availability change signal is.
    /// See: https://msdn.microsoft.com/en-us/library/system.net.networkinformation.networkchange.networkavailabilitychanged.aspx
    /// There is mention of trying to connect to the machine when it is disconnected from the network. In this instance it will
    /// send the signal announcing that network is available (which it isn't.)
    /// Given so many unrelated processes are going to trigger this signal (by design, it gets raised as well when network addresses have changed.)
    /// It might must better use this when its summarized into any % CPU change or significant change in network % usage.
    /// Everytime it goes over the network or internet.
    /// </remarks>
    public sealed class InternetAvailabilityChanged : SignalBase<InternetConnectionFlags>
    {
        /// <summary>
        /// Availability changes are reported as flags, so several states can be set at once.
        /// </summary>
        public InternetAvailabilityChanged(InternetConnectionFlags flags) : base(flags)
        {

        }
    }
}
