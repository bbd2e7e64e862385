/*
 * Two signals that report a function definition being built or removed; each passes the definition
 * to SignalBase and keeps it in a typed FunctionDefinition property.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Functions;

namespace RENVINIX.Atlas.Platform.Data.Signals
{
    internal class FunctionBuilt : SignalBase<IFunctionDefinition>
    {
        public FunctionBuilt(IFunctionDefinition functionDefinition) : base(functionDefinition)
        {
            FunctionDefinition = functionDefinition;
        }

        /// <summary>
        /// Holds the same instance that was given to the base signal, readable without going
        /// through the base payload.
        /// </summary>
        public IFunctionDefinition FunctionDefinition { get; private set; }
    }

    internal class FunctionRemoved : SignalBase<IFunctionDefinition>
    {
        public FunctionRemoved(IFunctionDefinition functionDefinition) : base(functionDefinition)
        {
            FunctionDefinition = functionDefinition;
        }

        public IFunctionDefinition FunctionDefinition { get; private set; }
    }
}
