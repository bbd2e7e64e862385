using System;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal interface IFreeDiskSpaceMonitor
    {
        /// <summary>
        /// Offers lowDiskSpaceAction when free space on the drive of pathToWatch drops below the
        /// configured threshold; the threshold and polling interval come from the settings.
        /// </summary>
        void StartMonitoring(Action lowDiskSpaceAction, string pathToWatch, string name, Guid instanceIdentifier);
        void StopMonitoring(Guid instanceIdentifier);
    }
}
