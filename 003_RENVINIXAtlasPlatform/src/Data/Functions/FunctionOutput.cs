/*
 * Presents a SqlRace function output through the Atlas API. Setting Internal rebuilds a cached
 * list of wrapped output data. The indexes and values are read live from whichever SqlRace output
 * is current.
 */
using System.Collections.Generic;
using System.Linq;
using MESL.SqlRace.Domain.Functions;
using ISqlIFunctionOutput = RENVINIX.Atlas.Api.Data.Functions.IFunctionOutput;
using ISqlOutputData = MESL.SqlRace.Domain.Functions.IOutputData;
using IWrapperOutputData = RENVINIX.Atlas.Api.Data.Functions.IOutputData;

namespace RENVINIX.Atlas.Platform.Data.Functions;

internal sealed class FunctionOutput : ISqlIFunctionOutput, ISqlRaceWrapper<IFunctionOutput>
{
    private IFunctionOutput sqlRaceFunctionOutput;

    private readonly List<IWrapperOutputData> outputParametersData = new List<IWrapperOutputData>();

    public IFunctionOutput Internal
    {
        get => sqlRaceFunctionOutput;
        set
        {
            // Reassigning the same object keeps the cached wrappers. A different object, including
            // null, clears them, and null leaves the list empty.
            if (ReferenceEquals(sqlRaceFunctionOutput, value))
            {
                return;
            }

            sqlRaceFunctionOutput = value;
            outputParametersData.Clear();
            if (sqlRaceFunctionOutput != null)
            {
                outputParametersData.AddRange(sqlRaceFunctionOutput.OutputParametersData.Select(o => o.ToWrapper()));
            }
        }
    }

    /// <summary>
    /// This getter and OutputParametersValues dereference Internal, so they throw
    /// NullReferenceException while it is null. OutputParametersData instead returns an empty list.
    /// </summary>
    public IReadOnlyDictionary<string, int> OutputParameterIndexes => Internal.OutputParameterIndexes;

    public IReadOnlyList<IWrapperOutputData> OutputParametersData => outputParametersData;

    public IReadOnlyList<double[]> OutputParametersValues => Internal.OutputParametersValues;
}
