/*
 * Base for recorder event data that holds the recorder and a copy of its InstanceIdentifier taken
 * at construction.
 */
using System;

namespace RENVINIX.Atlas.Api.Recorders
{
    public abstract class RecorderEventArgs
    {
        public RecorderEventArgs(IRecorder recorder)
        {
            this.Recorder = recorder;
            this.InstanceIdentifier = recorder.InstanceIdentifier;
        }

        public Guid InstanceIdentifier { get; set; }

        public IRecorder Recorder { get; private set; }
    }
}
