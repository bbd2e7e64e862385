using System;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal interface IFreeDiskSpaceMonitor
    {
        /// <summary>
        /// Calls lowDiskSpaceAction when free space under pathToWatch drops below thresholdInMb.
        /// </summary>
        void StartMonitoring(Action lowDiskSpaceAction, string pathToWatch, int thresholdInMb, int pollingFrequency);
        void StopMonitoring();
    }
}
