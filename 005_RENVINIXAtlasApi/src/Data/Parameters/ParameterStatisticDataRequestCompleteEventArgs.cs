using System;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Event args used when a parameter statistic data request completes.
    /// </summary>
    public class ParameterStatisticDataRequestCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args with the statistics and the lap they were calculated for.
        /// </summary>
        /// <param name="statistics">A custom type containing the four statistic values (as nullable types): Average, Max, Min, Sum.</param>
        /// <param name="lap"> This is the Lap object that was passed in to the function call that generated these statistics calculationss.</param>
        public ParameterStatisticDataRequestCompleteEventArgs(IStatistics statistics, ILap lap)
        {
            // The lap is the one passed to the request, so a handler can tell which request these
            // statistics answer. Any of the four statistic values may be null.
            Statistics = statistics;
            Lap = lap;
        }

        /// <summary>
        /// A custom type containing the four statistic values (as nullable types): Average, Max, Min, Sum.
        /// </summary>
        public IStatistics Statistics { get; }

        /// <summary>
        /// This is the Lap object that was passed in to the function call that generated these statistics calculationss.
        /// </summary>
        public ILap Lap { get; }
    }
}
