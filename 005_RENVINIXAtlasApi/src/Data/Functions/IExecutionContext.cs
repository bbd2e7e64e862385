namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Gives a running function its inputs, its outputs, other functions and constants.
    /// </summary>
    public interface IExecutionContext
    {
        #region Properties                
        /// <summary>Gets the function input.</summary>
        /// <value>The function input.</value>
        IFunctionInput FunctionInput { get; }

        /// <summary>Gets the function output.</summary>
        /// <value>The function output.</value>
        IFunctionOutput FunctionOutput { get; }
        #endregion

        #region IExecutionContext Members        
        /// <summary>Executes the function.</summary>
        /// <param name="functionName">Name of the function.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>System.Double.</returns>
        double ExecuteFunction(string functionName, long timestamp);

        /// <summary>Gets the constant.</summary>
        /// <param name="name">The name.</param>
        /// <returns>System.Nullable&lt;System.Double&gt;.</returns>
        double? GetConstant(string name);
        #endregion
    }
}
