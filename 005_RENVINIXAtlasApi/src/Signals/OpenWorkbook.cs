using System;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class OpenWorkbook : SignalBase<OpenWorkbookDetails>
    {
        /// <summary>
        /// All the loading options are carried in OpenWorkbookDetails.
        /// </summary>
        public OpenWorkbook(OpenWorkbookDetails details) : base(details)
        {
        }
    }

    /// <summary>
    /// The details of a workbook which shall be loaded.
    /// </summary>
    public sealed class OpenWorkbookDetails
    {
        /// <param name="filename">The file from which the workbook shall be loaded.</param>
        /// <param name="callback">The action to execute after the workbook has loaded.</param>
        /// <param name="skipPromptToSave">The boolean indicating whether the prompt to save should be skipped.</param>
        public OpenWorkbookDetails(string filename, Action<Workbook> callback = null, bool skipPromptToSave = false)
        {
            // This is the path the workbook loads from; it is not checked here.
            Filename = filename;
            // May be null, the default, in which case nothing runs after loading.
            Callback = callback;
            // False, the default, means the user is prompted to save the workbook that is in
            // memory.
            SkipPromptToSave = skipPromptToSave;
        }

        /// <summary>
        /// Gets the <see cref="Action{T}"/> to execute after the workbook has loaded.
        /// </summary>
        public Action<Workbook> Callback
        {
            // Set only by the constructor.
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the user should not be prompted to save
        /// the workbook that is in memory. The prompt is currently about switching
        /// the session which will be loaded.
        /// </summary>
        /// <remarks>This is optional. There is a constructor that doesn't provide this argument. The default is false which means to prompt.</remarks>
        public bool SkipPromptToSave { get; }

        /// <summary>
        /// Gets the file from which the workbook shall be loaded.
        /// </summary>
        public string Filename
        {
            // Set only by the constructor; it never changes after creation.
            get;
            private set;
        }
    }
}
