// Working replacement for the session-data library: enumerations.
namespace MESL.SqlRace.Enumerators
{
    public enum EventPriorityType
    {
        Unknown,
        Normal,
        High,
        Critical
    }

    public enum CalculationMode
    {
        Standard,
        SummaryCountMatching,
        SummaryCountNotMatching
    }

    public enum ByteOrderType
    {
        Unknown,
        BigEndian
    }

    public enum SampleModeType
    {
        Interpolated,
        First,
        Maximum,
        Minimum
    }

    public enum DataType
    {
        FloatingPoint32Bit,
        Float64,
        FloatingPoint64Bit = Float64
    }
}

namespace MESL.SqlRace.Domain.Infrastructure.DataPipeline
{
    using System;

    /// <summary>How statistics treat repeated values and the end of the range; the values match the client's option flags, which it casts to these.</summary>
    [Flags]
    public enum StatisticOption
    {
        IgnoreDuplicates = 1 << 16,
        IncludeInterpolatedEndPoint = 1 << 17,
        TreatDuplicatesAsOneValue = 1 << 22
    }
}

namespace MESL.SqlRace.Domain
{
    public enum ChannelDataSourceType
    {
        RowData,
        InMemory,
        InMemorySubSampled,
        Synchro,
        SynchroData,
        Subsample,
        DatalabMemory,
        CAN,
        Event,
        Scalar,
        Intermediate
    }

    /// <summary>Where a session is in its life; the states the library sets have the values of the client's session states.</summary>
    public enum SessionState
    {
        Live = 0,
        Historical = 2,
        Failed = 7,
        NotStarted = 8,
        Unknown = 12,
        Open = 13,
        Recording = 14,
        RecordingInterrupted = 15,
        Closed = Historical
    }

    public enum CompositeSessionMode
    {
        MultiSession,
        MultiLap,
        LinkedSessions,
        ConcatenatedSectors
    }

    public enum SessionCompareMode
    {
        None,
        Overlay,
        Delta,
        Fastest,
        Specific,
        Average,
        Automatic,
        SummaryAlignedLap
    }

    public enum SessionEventType
    {
        SessionCreated,
        SessionClosed,
        ConfigurationProcessed,
        NewDataArrived,
        IndexFileSessionIndexed,
        IndexFileSessionCompleted,
        IndexFileSessionDeletedInIndex,
        UpdateFileSessionIndexError,
        UpdateFileSessionIndexProcessingUpdate
    }

    public enum DbEngine
    {
        Unknown,
        MsSqlServer,
        Sqlite
    }
}

namespace MESL.SqlRace.Domain.Infrastructure.Enumerators
{
    /// <summary>The direction to step through samples from a time.</summary>
    public enum StepDirection
    {
        Forward,
        Reverse
    }
}
