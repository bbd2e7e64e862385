using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies the system that the recorder is detecting when it will be low on disk space when starting to record.
    /// </summary>
    public sealed class RecorderLowDiskSpace : SignalBase<RecorderLowDiskSpaceData>
    {
        public RecorderLowDiskSpace(RecorderLowDiskSpaceData data) : base(data)
        {
        }
    }

    public sealed class RecorderLowDiskSpaceData
    {
        /// <summary>
        /// The threshold is in megabytes; for example, 500 means a warning below 500 MB.
        /// </summary>
        public RecorderLowDiskSpaceData(int thresholdInMb, Action lowDiskSpaceAction, string recorderName)
        {
            ThresholdInMb = thresholdInMb;
            // The receiver invokes this action to respond to low disk space, for example after
            // asking the user.
            LowDiskSpaceAction = lowDiskSpaceAction;
            // Used to name the recorder in any warning shown.
            RecorderName = recorderName;
        }

        public Action LowDiskSpaceAction { get; }

        public int ThresholdInMb { get; }
        public string RecorderName { get; }
    }
}
