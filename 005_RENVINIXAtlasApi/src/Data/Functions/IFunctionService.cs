/*
 * Holds constant and function definitions and exposes change events for constants added, removed
 * or replaced, and for functions added, modified, removed, renamed or saved. A definition comes
 * from CreateFunctionDefinition with a builder Guid and can be checked by Validate or
 * BuildFunction. FormatBuildResults renders build results as text. Save and RemoveFunction take
 * the definition itself, and the service is IDisposable.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionService : IDisposable
    {
        event EventHandler<ConstantEventArgs> ConstantAdded;
        event EventHandler<ConstantEventArgs> ConstantRemoved;
        event EventHandler<ConstantEventArgs> ConstantReplaced;
        event EventHandler<FunctionEventArgs> FunctionAdded;
        event EventHandler<FunctionEventArgs> FunctionModified;
        event EventHandler<FunctionEventArgs> FunctionRemoved;
        event EventHandler<FunctionEventArgs> FunctionRenamed;
        event EventHandler<FunctionSavedEventArgs> FunctionSaved;

        IEnumerable<IConstantDefinition> ConstantDefinitions { get; }
        IEnumerable<IFunctionDefinition> FunctionDefinitions { get; }

        void AddConstantDefinition(IConstantDefinition constant);
        void BuildAllFunctions();
        IFunctionBuildResults BuildFunction(IFunctionDefinition functionDefinition);
        IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId);
        IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId, FunctionMode functionMode, ICalculationModeInfoDefinition calculationModeInfoDefinition);
        string FormatBuildResults(IFunctionBuildResults buildResults);
        /// <summary>
        /// Definitions are found here by instance Guid, whereas the Update methods below address a
        /// function by its name.
        /// </summary>
        IFunctionDefinition GetFunctionDefinition(Guid instanceIdentifier);
        IReadOnlyList<IProcessorReference> GetProcessorReferences();
        void RemoveConstantDefinition(string constantName);
        void RemoveFunction(IFunctionDefinition functionDef);
        void Save(IFunctionDefinition functionDefinition);
        void UpdateFunctionDefinitionDisplayMaximum(string functionName, double newMaximum);
        void UpdateFunctionDefinitionDisplayMinimum(string functionName, double newMinimum);
        void UpdateFunctionDefinitionFormatString(string functionName, string newFormat);
        void UpdateFunctionDefinitionWarningMaximum(string functionName, double newMaximum);
        void UpdateFunctionDefinitionWarningMinimum(string functionName, double newMinimum);
        /// <summary>
        /// The validation result also carries an IFunctionBuildResults, so validation errors and
        /// build messages return together.
        /// </summary>
        IFunctionValidationResults Validate(IFunctionDefinition functionDefinition);
    }
}
