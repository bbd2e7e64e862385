/*
 * Exposes a SqlRace function input through the Atlas API interface. Every property reads straight
 * from Internal, so the arrays and lists returned are the SqlRace ones. Internal must be set
 * before any property is read.
 */
using MESL.SqlRace.Domain.Functions;
using ISqlIFunctionInput = RENVINIX.Atlas.Api.Data.Functions.IFunctionInput;
using SessionDataStatusType = SELNEVO.Core.DataStatusType;

namespace RENVINIX.Atlas.Platform.Data.Functions;

internal sealed class FunctionInput : ISqlIFunctionInput, ISqlRaceWrapper<IFunctionInput>
{
    public System.Collections.Generic.IReadOnlyDictionary<string, int> InputParameterIndexes => this.Internal.InputParameterIndexes;

    public IFunctionInput Internal { get; set; }

    public SessionDataStatusType[] Statuses => this.Internal.Statuses;

    public long[] Timestamps => this.Internal.Timestamps;

    public System.Collections.Generic.IReadOnlyList<double[]> Values => this.Internal.Values;

}
