/*
 * Disposable timer for one metric definition that can be paused, resumed, stopped or cancelled,
 * with IsCompleted and extra information.
 */
using System;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IMetricTimer : IDisposable
    {
        string[] AdditionalInformation { get; set; }

        IMetricDefinition Definition { get; }

        bool IsCompleted { get; }

        void Cancel();

        void Pause();

        void Resume();

        void Stop();
    }
}
