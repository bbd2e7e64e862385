using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class CreateNewWorkbook : SignalBase<CreateNewWorkbookDetails>
    {
        /// <summary>
        /// All the details are in CreateNewWorkbookDetails; this class only wraps them.
        /// </summary>
        public CreateNewWorkbook(CreateNewWorkbookDetails data) : base(data)
        {
        }
    }

    /// <summary>
    /// The details of a new workbook creation.
    /// </summary>
    public sealed class CreateNewWorkbookDetails
    {
        /// <param name="workbook">The workbook to create.</param>
        /// <param name="skipPromptToSave">Indicates whether the workbook will not be saved if it is <see langword="null"/>.</param>
        public CreateNewWorkbookDetails(Workbook workbook, bool skipPromptToSave = false)
        {
            // A null workbook is allowed; see SkipPromptToSave for how that case is handled.
            Workbook = workbook;
            // Defaults to false, so the user is prompted to save unless the caller opts out.
            SkipPromptToSave = skipPromptToSave;
        }

        /// <summary>
        /// Gets a value indicating whether the workbook will not be saved if it is <see langword="null"/>.
        /// </summary>
        public bool SkipPromptToSave { get; }

        /// <summary>
        /// Gets the workbook to create.
        /// </summary>
        public Workbook Workbook { get; }
    }
}
