// Stands in for the outside library SELNEVO.RTA.Model (SessionState): working replacement.
namespace SELNEVO.RTA.Model
{
    public enum SessionState
    {
        NotStarted = 0,
        Recording = 1,
        RecordingComplete = 2,
        RecordingInterrupted = 3,
    }
}
