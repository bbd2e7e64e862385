using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core;
using System;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies a system shutdown request without prompting to save the current workbook.
    /// </summary>
    /// <remarks>
    /// When a fatal error occurs (exception), the signal needs to be fired with two parameters on top of the requireImmediateTermination flag that is true.
    /// This is to tell the app that it should try to:
    ///   1. Prompt to save the workbook after termination.
    ///   2. Upload a log email to tell what happened.
    /// </remarks>
    public sealed class SystemShutdownForced : SignalBase<SystemShutdownData>
    {
        /// <summary>
        /// Every argument has a default, so new SystemShutdownForced() is a plain forced shutdown
        /// with exit code 0.
        /// </summary>
        public SystemShutdownForced(bool requireImmediateTermination = false, InitialisationResult initialisationResult = null, Exception unhandledException = null, string crashDumpPath = "", int programExitCode = 0) :
            this(new SystemShutdownData(requireImmediateTermination, initialisationResult, unhandledException, crashDumpPath, programExitCode))
        {
            
        }

        /// <summary>
        /// Use this overload when the shutdown data has already been built.
        /// </summary>
        public SystemShutdownForced(SystemShutdownData data) : base(data)
        {

        }
    }

    public sealed class SystemShutdownData
    {
        /// <summary>
        /// The defaults are no immediate termination, null result and exception, an empty dump path
        /// and exit code 0.
        /// </summary>
        public SystemShutdownData(bool requireImmediateTermination = false, InitialisationResult initialisationResult = null, Exception unhandledException = null, string crashDumpPath = "", int programExitCode = 0)
        {
            // When true, receivers skip the normal wait for shutdown operations.
            RequireImmediateTermination = requireImmediateTermination;
            InitialisationResult = initialisationResult;
            UnhandledException = unhandledException;
            // An empty string, the default, means there is no crash dump.
            CrashDumpPath = crashDumpPath;
            ProgramExitCode = programExitCode;
        }

        /// <summary>
        /// The location of the crash dump, if any.
        /// </summary>
        public string CrashDumpPath { get; }

        /// <summary>
        /// The result information from program initialization.
        /// </summary>
        public InitialisationResult InitialisationResult { get; }

        /// <summary>
        /// For most of shutdown operations, it tries to wait until all the operations are complete and then close the app.
        /// When an unhandled exception occurs, it might be already too late to do part or all of the normal shutdown operations.
        /// Instead of polling the unhandledException value every where, it's easier to create this flag to tell the code to do the shutdown immediately.
        /// </summary>
        public bool RequireImmediateTermination { get; }
        
        /// <summary>
        /// The unhandled exception that was caught at the security manager level.
        /// </summary>
        public Exception UnhandledException { get; }

        /// <summary>
        /// This is the exit code the process should end with; 0 by default.
        /// </summary>
        public int ProgramExitCode { get; }
    }
}
