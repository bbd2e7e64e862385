/*
 * Recorder states whose display text comes from Description attributes, read through the enum
 * description type converter.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Recorders
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum RecorderState
    {
        [Description("Idle")] Idle,

        [Description("Monitoring...")] Monitor,

        [Description("Idle (Auto)")] AutoRecordIdle,

        [Description("Recording...")] ManualRecording,

        [Description("Recording... (Auto)")] AutoRecording,
        // Names other versions use.
        Recorded = 5,
        Recording = 6
    }
}
