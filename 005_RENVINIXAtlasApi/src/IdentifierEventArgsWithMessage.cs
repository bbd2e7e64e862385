namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// An identifier event that also carries a message, such as a processing step or error text.
    /// </summary>
    public class IdentifierEventArgsWithMessage<T> : IdentifierEventArgs<T>
    {
        public IdentifierEventArgsWithMessage(T identifier, string message) : base(identifier)
        {
            this.Message = message;
        }

        public string Message { get; }
    }
}
