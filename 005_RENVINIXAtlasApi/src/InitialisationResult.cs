namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The outcome of one initialiser: its status and, on error, the message to show.
    /// </summary>
    public class InitialisationResult
    {
        public static readonly InitialisationResult Success = new InitialisationResult(InitialisationStatus.Success, null);

        public InitialisationResult(InitialisationStatus status, string errorMessage)
        {
            this.Status = status;
            this.ErrorMessage = errorMessage;
        }

        public InitialisationStatus Status { get; }

        public string ErrorMessage { get; }

        public bool IsFatalError => this.Status == InitialisationStatus.FatalError;
    }
}
