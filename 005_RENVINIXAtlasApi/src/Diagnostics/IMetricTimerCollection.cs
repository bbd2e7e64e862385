/*
 * Holds one value per action type for a single definition and lists the record providers; Write
 * takes no arguments, so it works from values already set.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IMetricTimerCollection
    {
        IMetricDefinition Definition { get; }

        IEnumerable<IMetricRecordProvider> Providers { get; }

        void SetValue(Type actionType, double value);

        void Write();
    }
}
