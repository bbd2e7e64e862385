/*
 * Times a named operation from construction to disposal and writes both ends to the debug log. The
 * constructor logs the name as a format string with its arguments and starts the stopwatch.
 * Dispose stops it and logs the elapsed milliseconds once, with the id and name of the creating
 * thread, then drops the stopwatch.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
  using System;
  using System.Diagnostics;
  using System.Threading;

  using RENVINIX.Atlas.Api.Core.Diagnostics;
  using RENVINIX.Atlas.Api.Diagnostics;

  internal sealed class StopwatchMetric : IStopwatchMetric
  {
    private readonly ILogger logger;

    private readonly string name;

    private readonly int startedOnThreadId;

    private readonly string startedOnThreadName;

    private bool disposed;

    private Stopwatch stopwatch;

    internal StopwatchMetric(ILogger logger, string name, params object[] formatargs)
    {
      this.logger = logger;
      this.name = name;

      // The name is used as the format string here, while the closing message prints it as a plain
      // argument.
      this.logger.Debug(name, formatargs);

      // Thread details are captured at start, so the log names the creating thread even when
      // disposal happens on another thread.
      this.startedOnThreadName = Thread.CurrentThread.Name;
      this.startedOnThreadId = Thread.CurrentThread.ManagedThreadId;
      this.stopwatch = new Stopwatch();
      this.stopwatch.Start();
    }

    public TimeSpan Elapsed => this.stopwatch.Elapsed;

    public void Dispose()
    {
      this.Dispose(true);
    }

    private void Dispose(bool disposing)
    {
      // A repeated Dispose returns here because disposed is set and the stopwatch cleared, so the
      // timing is logged only once.
      if (this.disposed || !disposing || this.stopwatch == null)
      {
        return;
      }

      this.stopwatch.Stop();

      this.logger.Debug(
        "Stopwatch [{0}] took [{1} ms] on Thread #{2} [{3}]",
        this.name,
        this.stopwatch.ElapsedMilliseconds,
        this.startedOnThreadId,
        this.startedOnThreadName);

      this.stopwatch = null;
      this.disposed = true;
    }
  }
}
