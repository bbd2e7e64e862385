namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Send a single expression to be built.
    /// </summary>
    public sealed class BuildFunctionMessage
    {
        /// <param name="functionName">The name of the expression.</param>
        /// <param name="functionCode">The expression code.</param>
        public BuildFunctionMessage(string functionName, string functionCode)
        {
            // Both properties have public setters, so a receiver can alter the name or code after
            // the message is sent.
            FunctionName = functionName;
            // The code is stored as given and is not checked here.
            FunctionCode = functionCode;
        }

        /// <summary>
        /// Gets the expression code.
        /// </summary>
        public string FunctionCode { get; set; }

        /// <summary>
        /// Gets the expression name.
        /// </summary>
        public string FunctionName { get; set; }
    }
}
