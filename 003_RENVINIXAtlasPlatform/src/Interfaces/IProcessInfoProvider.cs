namespace RENVINIX.Atlas.Platform.Interfaces
{
    /// <summary>
    ///     Provides information about the current process, or new processes.
    /// </summary>
    internal interface IProcessInfoProvider
    {
        /// <summary>
        ///     Gets the id of the current process.
        /// </summary>
        /// <returns>The current process id.</returns>
        int GetCurrentProcessId();

        /// <summary>
        ///     Start a new process with the specified file name.
        ///     Throws an exception if the new process could not be started.
        /// </summary>
        /// <param name="fileName">The file name of the new process.</param>
        void Start(string fileName);
    }
}
