namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    /// Tells whether a session was loaded by the user or by a recorder.
    /// </summary>
    public enum SessionLoadSource
    {
        User,
        Recorder,
        // Names other versions use.
        Client = 2
    }
}
