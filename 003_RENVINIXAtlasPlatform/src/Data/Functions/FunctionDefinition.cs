/*
 * Wraps a SqlRace function definition behind the Atlas API interface, and most properties read or
 * write the wrapped object held in Internal directly. The constructor builds wrappers once for the
 * calculation mode info, the implementation and the execution strategy, choosing each wrapper by
 * the runtime type of the SqlRace value. The output parameter and processor instance lists are
 * rebuilt as new wrapper lists on every read. The Add methods do the reverse: they unwrap API
 * wrappers and append the SqlRace objects they hold to the wrapped lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MESL.SqlRace.Domain.Functions;
using MESL.SqlRace.Domain.Functions.CSharp;
using MESL.SqlRace.Domain.Functions.DotNet;
using MESL.SqlRace.Domain.Functions.Fdl;
using RENVINIX.Atlas.Api.Data.Functions;
using ICalculationModeInfoDefinition = RENVINIX.Atlas.Api.Data.Functions.ICalculationModeInfoDefinition;
using ICSharpFunctionImplementationDefinition = MESL.SqlRace.Domain.Functions.CSharp.ICSharpFunctionImplementationDefinition;
using IFdlFunctionImplementationDefinition = MESL.SqlRace.Domain.Functions.Fdl.IFdlFunctionImplementationDefinition;
using IFunctionDefinition = MESL.SqlRace.Domain.Functions.IFunctionDefinition;
using IFunctionExecutionStrategyDefinition = MESL.SqlRace.Domain.Functions.IFunctionExecutionStrategyDefinition;
using IFunctionImplementationDefinition = MESL.SqlRace.Domain.Functions.IFunctionImplementationDefinition;
using IFunctionOutputParameterDefinition = RENVINIX.Atlas.Api.Data.Functions.IFunctionOutputParameterDefinition;
using IProcessorInstanceDefinition = RENVINIX.Atlas.Api.Data.Functions.IProcessorInstanceDefinition;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
    internal sealed class FunctionDefinition : RENVINIX.Atlas.Api.Data.Functions.IFunctionDefinition, ISqlRaceWrapper<IFunctionDefinition>
    {
        /// <summary>
        /// Cached wrapper of the SqlRace execution strategy. The ExecutionStrategyDefinition setter
        /// keeps it in step with Internal. It stays null when the constructor meets a strategy that
        /// neither case matches.
        /// </summary>
        private RENVINIX.Atlas.Api.Data.Functions.IFunctionExecutionStrategyDefinition executionStrategyDefinition;

        public FunctionDefinition(IFunctionDefinition sqlRaceFunctionDefinition)
        {
            Internal = sqlRaceFunctionDefinition;

            // With the null-conditional, a definition without calculation mode info leaves the
            // wrapper property null rather than throwing.
            CalculationModeInfoDefinition = Internal.CalculationModeInfoDefinition?.ToWrapper();
            // The wrapper is picked by concrete type: FDL, then C#, then the DotNet class. A null
            // implementation, or one of any other type, leaves ImplementationDefinition null. That
            // property is get-only, so it cannot be filled in later.
            switch (Internal.ImplementationDefinition)
            {
                case IFdlFunctionImplementationDefinition fdl:
                    ImplementationDefinition = fdl.ToWrapper();
                    break;

                case ICSharpFunctionImplementationDefinition csharp:
                    ImplementationDefinition = csharp.ToWrapper();
                    break;

                case MESL.SqlRace.Domain.Functions.DotNet.DotNetFunctionImplementationDefinition dotnet:
                    ImplementationDefinition = dotnet.ToWrapper();
                    break;
            }

            // Uses the same type switch as the implementation, so a null or unmatched strategy
            // leaves the cached field null.
            switch (Internal.ExecutionStrategyDefinition) 
            {
                case MESL.SqlRace.Domain.Functions.ExecuteOnEveryDataRequestDefinition everydata:
                    executionStrategyDefinition = everydata.ToWrapper();
                    break;

                case MESL.SqlRace.Domain.Functions.ExecuteOnSessionEndDefinition sessionEnd:
                    executionStrategyDefinition = sessionEnd.ToWrapper();
                    break;
            }
        }


        /// <summary>
        /// Like most properties here, this passes straight through. A set changes the wrapped
        /// SqlRace definition at once, and the wrapper keeps no copy of its own.
        /// </summary>
        public bool CalculateOverWholeSession
        {
            get => Internal.CalculateOverWholeSession;
            set => Internal.CalculateOverWholeSession = value;
        }

        public ICalculationModeInfoDefinition? CalculationModeInfoDefinition { get; }

        public RENVINIX.Atlas.Api.Data.Functions.IFunctionExecutionStrategyDefinition ExecutionStrategyDefinition
        {
            get => executionStrategyDefinition;
            set
            {
                // Assigning the same wrapper again returns early, so the SqlRace side is not
                // reassigned.
                if (ReferenceEquals(executionStrategyDefinition, value))
                {
                    return;
                }

                executionStrategyDefinition = value;
                // Keeps both sides consistent. For either known wrapper type, Internal receives
                // the SqlRace object that wrapper holds. Anything else, including null or another
                // implementation of the interface, clears both sides, so the getter then returns
                // null instead of the value just set.
                switch (executionStrategyDefinition) 
                {
                    case ExecuteOnEveryDataRequestDefinition everyDataRequest:
                        Internal.ExecutionStrategyDefinition = (IFunctionExecutionStrategyDefinition)everyDataRequest.Internal;
                        break;

                    case ExecuteOnSessionEndDefinition sessionEnd:
                        Internal.ExecutionStrategyDefinition = (IFunctionExecutionStrategyDefinition)sessionEnd.Internal;
                        break;

                    default:
                        Internal.ExecutionStrategyDefinition = null;
                        executionStrategyDefinition = null;
                        break;
                }
            }
        }

        public string FullFilePath
        {
            get => Internal.FullFilePath;
            set => Internal.FullFilePath = value;
        }

        public string FunctionFolder
        {
            get => Internal.FunctionFolder;
            set => Internal.FunctionFolder = value;
        }

        /// <summary>
        /// The value is converted between the API enum and the SqlRace enum with ToDto in both
        /// directions.
        /// </summary>
        public RENVINIX.Atlas.Api.Data.Functions.FunctionMode FunctionMode
        {
            get => Internal.FunctionMode.ToDto();
            set => Internal.FunctionMode = value.ToDto();
        }

        /// <summary>
        /// Fixed at construction. It is null when the constructor found no matching implementation
        /// type.
        /// </summary>
        public RENVINIX.Atlas.Api.Data.Functions.IFunctionImplementationDefinition ImplementationDefinition { get; }

        /// <summary>
        /// Returns the wrapped SqlRace list itself, typed as read-only. The Add and Clear methods
        /// below change that same list, so a reference a caller kept will see those changes.
        /// </summary>
        public IReadOnlyList<string> InputParameterIdentifiers => Internal.InputParameterIdentifiers;

        public Guid InstanceIdentifier => Internal.InstanceIdentifier;

        public IFunctionDefinition Internal { get; }

        public bool InterpolateBetweenSamples
        {
            get => Internal.InterpolateBetweenSamples;
            set => Internal.InterpolateBetweenSamples = value;
        }

        public bool JoinGapsAroundNull
        {
            get => Internal.JoinGapsAroundNull;
            set => Internal.JoinGapsAroundNull = value;
        }

        public string Name
        {
            get => Internal.Name;
            set => Internal.Name = value;
        }


        /// <summary>
        /// A new list is built on each read by wrapping every SqlRace item. Adding to or removing
        /// from the returned list does not change Internal, so use the Add and Clear methods
        /// instead.
        /// </summary>
        public IReadOnlyList<IFunctionOutputParameterDefinition> OutputParameterDefinitions => Internal.OutputParameterDefinitions.Select(o => o.ToWrapper()).ToList();

        public IReadOnlyList<IProcessorInstanceDefinition> ProcessorInstanceDefinitions => Internal.ProcessorInstanceDefinitions.Select(p => p.ToWrapper()).ToList();

        public string RelativePath
        {
            get => Internal.RelativePath;
            set => Internal.RelativePath = value;
        }

        public bool ShouldHide
        {
            get => Internal.ShouldHide;
            set => Internal.ShouldHide = value;
        }

        public bool ShouldPersist
        {
            get => Internal.ShouldPersist;
            set => Internal.ShouldPersist = value;
        }

        public bool StoreInSession
        {
            get => Internal.StoreInSession;
            set => Internal.StoreInSession = value;
        }

        public void AddInputParameterIdentifiers(string parameterIdentifier)
        {
            Internal.InputParameterIdentifiers.Add(parameterIdentifier);
        }

        public void AddInputParameterIdentifiers(IEnumerable<string> parameterIdentifiers)
        {
            Internal.InputParameterIdentifiers.AddRange(parameterIdentifiers);
        }

        /// <summary>
        /// Only this assembly's FunctionOutputParameterDefinition wrapper can be added, because the
        /// SqlRace object inside it is what goes into the list. Any other implementation, or null,
        /// is skipped without an error.
        /// </summary>
        public void AddOutputParameterDefinition(IFunctionOutputParameterDefinition outputParameterDefinition)
        {
            if (outputParameterDefinition is FunctionOutputParameterDefinition outputDefinitionWrapper)
            {
                Internal.OutputParameterDefinitions.Add(outputDefinitionWrapper.Internal);
            }
        }

        /// <summary>
        /// Each item goes through the single-item method, so unsupported items are skipped one by
        /// one while the rest are still added.
        /// </summary>
        public void AddOutputParameterDefinitions(IEnumerable<IFunctionOutputParameterDefinition> outputParameterDefinitions)
        {
            foreach (var definition in outputParameterDefinitions)
            {
                AddOutputParameterDefinition(definition);
            }
        }

        /// <summary>
        /// Follows the same rule as output definitions: only the ProcessorInstanceDefinition
        /// wrapper is unwrapped and added, and anything else is ignored.
        /// </summary>
        public void AddProcessorInstanceDefinition(IProcessorInstanceDefinition processorInstanceDefinition)
        {
            if (processorInstanceDefinition is ProcessorInstanceDefinition processorInstanceDefinitionWrapper)
            {
                Internal.ProcessorInstanceDefinitions.Add(processorInstanceDefinitionWrapper.Internal);
            }
        }

        public void AddProcessorInstanceDefinitions(IEnumerable<IProcessorInstanceDefinition> processorInstanceDefinitions)
        {
            foreach (var definition in processorInstanceDefinitions)
            {
                AddProcessorInstanceDefinition(definition);
            }
        }

        public void ClearInputParameterIdentifiers()
        {
            Internal.InputParameterIdentifiers.Clear();
        }

        public void ClearOutputParameterDefinitions()
        {
            Internal.OutputParameterDefinitions.Clear();
        }

        public void ClearProcessorInstanceDefinitions()
        {
            Internal.ProcessorInstanceDefinitions.Clear();
        }

        /// <summary>
        /// The instance identifier has no setter on this wrapper. A change goes through the SqlRace
        /// definition's own method, and InstanceIdentifier then reads the new value back from it.
        /// </summary>
        public void SetInstanceIdentifier(Guid instanceIdentifier)
        {
            Internal.SetInstanceIdentifier(instanceIdentifier);
        }
    }
}
