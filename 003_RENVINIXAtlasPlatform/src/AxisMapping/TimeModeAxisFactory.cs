/*
 * Each CreateAxis call returns a new TimeAxis, and all of them share the one format provider given
 * to the constructor, so every caller gets its own mutable axis range.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Platform.Interfaces.AxisMapping;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal sealed class TimeModeAxisFactory : ITimeModeAxisFactory
    {
        private readonly ITimeFormatProvider timeFormatProvider;

        public TimeModeAxisFactory(ITimeFormatProvider timeFormatProvider)
        {
            this.timeFormatProvider = timeFormatProvider;
        }

        public IAxis CreateAxis()
        {
            return new TimeAxis(timeFormatProvider);
        }
    }
}
