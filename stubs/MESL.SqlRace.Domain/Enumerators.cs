// Working replacement for the session-data library: enumerations.
namespace MESL.SqlRace.Enumerators
{
    public enum EventPriorityType
    {
        Unknown,
        Low,
        Normal,
        Medium,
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
        BigEndian,
        LittleEndian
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
        Unknown,
        Signed8Bit,
        Unsigned8Bit,
        Signed16Bit,
        Unsigned16Bit,
        Signed32Bit,
        Unsigned32Bit,
        Signed64Bit,
        Unsigned64Bit,
        FloatingPoint32Bit,
        Float64,
        FloatingPoint64Bit = Float64
    }
}

namespace MESL.SqlRace.Domain.Infrastructure.DataPipeline
{
    using System;

    [Flags]
    public enum StatisticOption
    {
        None = 0,
        IgnoreDuplicates = 1,
        TreatDuplicatesAsOneValue = 2,
        IncludeInterpolatedEndPoint = 4
    }
}

namespace MESL.SqlRace.Domain
{
    public enum ChannelDataSourceType
    {
        RowData,
        Periodic,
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

    public enum SessionState
    {
        Unknown,
        NotStarted,
        Live,
        Open,
        Recording,
        RecordingComplete,
        RecordingInterrupted,
        Historical,
        Closed,
        Failed
    }

    public enum CompositeSessionMode
    {
        Single,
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
