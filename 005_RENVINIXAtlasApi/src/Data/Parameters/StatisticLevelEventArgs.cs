using System;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Names the statistic level whose values changed.
    /// </summary>
    public class StatisticLevelEventArgs : EventArgs
    {
        public StatisticLevelEventArgs(StatisticLevel statisticLevel)
        {
            this.StatisticLevel = statisticLevel;
        }

        public StatisticLevel StatisticLevel { get; }
    }
}
