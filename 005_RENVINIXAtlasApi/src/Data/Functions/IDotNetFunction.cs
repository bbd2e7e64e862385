namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Function supplied as compiled .NET code and run against a context.
    /// </summary>
    public interface IDotNetFunction
    {
        /// <summary>Gets the name of the function.</summary>
        /// <value>The name of the function.</value>
        string Name { get; }

        /// <summary>Executes the function.</summary>
        /// <param name="executionContext">The execution context.</param>
        void Execute(IExecutionContext executionContext);
    }
}
