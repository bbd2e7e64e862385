using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Editable definition of a user function: inputs, outputs, processors, modes and storage
    /// options.
    /// </summary>
    public interface IFunctionDefinition
    {
        #region Properties        
        /// <summary>Gets or sets a value indicating whether [calculate over whole session].</summary>
        /// <value><c>true</c> if [calculate over whole session]; otherwise, <c>false</c>.</value>
        bool CalculateOverWholeSession { get; set; }

        /// <summary>Gets the calculation mode info definition.</summary>
        /// <value>The calculation mode info definition.</value>
        ICalculationModeInfoDefinition CalculationModeInfoDefinition { get; }

        /// <summary>Gets or sets the execution strategy definition.</summary>
        /// <value>The execution strategy definition.</value>
        IFunctionExecutionStrategyDefinition ExecutionStrategyDefinition { get; set; }

        /// <summary>Gets or sets the full file path.</summary>
        /// <value>The full file path.</value>
        string FullFilePath { get; set; }

        /// <summary>Gets or sets the function folder.</summary>
        /// <value>The function folder.</value>
        string FunctionFolder { get; set; }

        /// <summary>Gets or sets the function mode.</summary>
        /// <value>The function mode.</value>
        FunctionMode FunctionMode { get; set; }

        /// <summary>Gets the implementation definition.</summary>
        /// <value>The implementation definition.</value>
        IFunctionImplementationDefinition ImplementationDefinition { get; }

        /// <summary>Gets the input parameter identifiers.</summary>
        /// <value>The input parameter identifiers.</value>
        IReadOnlyList<string> InputParameterIdentifiers { get; }

        /// <summary>Gets the instance identifier.</summary>
        /// <value>The instance identifier.</value>
        Guid InstanceIdentifier { get; }

        /// <summary>Gets or sets a value indicating whether [interpolate between samples].</summary>
        /// <value><c>true</c> if [interpolate between samples]; otherwise, <c>false</c>.</value>
        bool InterpolateBetweenSamples { get; set; }

        /// <summary>Gets or sets a value indicating whether [join gaps around null].</summary>
        /// <value><c>true</c> if [join gaps around null]; otherwise, <c>false</c>.</value>
        bool JoinGapsAroundNull { get; set; }

        /// <summary>Gets or sets the name.</summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>Gets the output parameter definitions.</summary>
        /// <value>The output parameter definitions.</value>
        IReadOnlyList<IFunctionOutputParameterDefinition> OutputParameterDefinitions { get; }

        /// <summary>Gets the processor instance definitions.</summary>
        /// <value>The processor instance definitions.</value>
        IReadOnlyList<IProcessorInstanceDefinition> ProcessorInstanceDefinitions { get; }

        /// <summary>Gets the relative path.</summary>
        /// <value>The relative path.</value>
        string RelativePath { get; set; }

        /// <summary>Gets or sets a value indicating whether [should hide].</summary>
        /// <value><c>true</c> if [should hide]; otherwise, <c>false</c>.</value>
        bool ShouldHide { get; set; }

        /// <summary>Gets or sets a value indicating whether [should persist].</summary>
        /// <value><c>true</c> if [should persist]; otherwise, <c>false</c>.</value>
        bool ShouldPersist { get; set; }

        /// <summary>Gets or sets a value indicating whether [store in session].</summary>
        /// <value><c>true</c> if [store in session]; otherwise, <c>false</c>.</value>
        bool StoreInSession { get; set; }
        #endregion

        #region Methods        
        /// <summary>Adds the input parameter identifiers.</summary>
        /// <param name="parameterIdentifier">The parameter identifier.</param>
        void AddInputParameterIdentifiers(string parameterIdentifier);

        /// <summary>Adds the input parameter identifiers.</summary>
        /// <param name="parameterIdentifiers">The parameter identifiers.</param>
        void AddInputParameterIdentifiers(IEnumerable<string> parameterIdentifiers);

        /// <summary>Adds the output parameter definition.</summary>
        /// <param name="outputParameterDefinition">The output parameter definition.</param>
        void AddOutputParameterDefinition(IFunctionOutputParameterDefinition outputParameterDefinition);

        /// <summary>Adds the output parameter definitions.</summary>
        /// <param name="outputParameterDefinitions">The output parameter definitions.</param>
        void AddOutputParameterDefinitions(IEnumerable<IFunctionOutputParameterDefinition> outputParameterDefinitions);

        /// <summary>Adds the processor instance definition.</summary>
        /// <param name="processorInstanceDefinition">The processor instance definition.</param>
        void AddProcessorInstanceDefinition(IProcessorInstanceDefinition processorInstanceDefinition);

        /// <summary>Adds the processor instance definitions.</summary>
        /// <param name="processorInstanceDefinitions">The processor instance definitions.</param>
        void AddProcessorInstanceDefinitions(IEnumerable<IProcessorInstanceDefinition> processorInstanceDefinitions);

        /// <summary>Clears the input parameter identifiers.</summary>
        void ClearInputParameterIdentifiers();

        /// <summary>Clears the output parameter definitions.</summary>
        void ClearOutputParameterDefinitions();

        /// <summary>Clears the processor instance definitions.</summary>
        void ClearProcessorInstanceDefinitions();

        /// <summary>Sets the instance identifier.</summary>
        /// <param name="instanceIdentifier">The instance identifier.</param>
        void SetInstanceIdentifier(Guid instanceIdentifier);
        #endregion
    }
}
