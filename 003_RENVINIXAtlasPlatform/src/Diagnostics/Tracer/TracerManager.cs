using System.Diagnostics;

namespace RENVINIX.Atlas.Diagnostics.Tracer
{
    /// <summary>
    /// Sends the process's System.Diagnostics trace output to the file at TracingPath. Setting a
    /// new path closes the previous file; null or empty stops the file output.
    /// </summary>
    public sealed class TracerManager
    {
        private const string ListenerName = "AtlasTracer";
        private readonly object listenerLock = new object();
        private string tracingPath;

        private TracerManager()
        {
        }

        public static TracerManager Instance { get; } = new TracerManager();

        public string TracingPath
        {
            get => tracingPath;
            set
            {
                lock (listenerLock)
                {
                    var previous = Trace.Listeners[ListenerName];
                    if (previous != null)
                    {
                        Trace.Listeners.Remove(previous);
                        previous.Close();
                    }

                    tracingPath = value;

                    if (!string.IsNullOrEmpty(value))
                    {
                        Trace.Listeners.Add(new TextWriterTraceListener(value, ListenerName));
                        Trace.AutoFlush = true;
                    }
                }
            }
        }
    }
}
