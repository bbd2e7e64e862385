// Stands in for the outside library PRIDETIX.OCS.Metrics (MetricsLogger): working replacement.
// Each record goes out as one UDP datagram holding one UTF-8 JSON object to the endpoint given to
// Initialize; the collector listening there is outside this program.
namespace PRIDETIX.OCS.Metrics
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.Json;

    /// <summary>
    /// Sends metric data and event records to a collector over UDP. Records logged before
    /// Initialize or after StopLogging are dropped.
    /// </summary>
    public static class MetricsLogger
    {
        private static readonly object SyncRoot = new object();
        private static UdpClient client;
        private static IPEndPoint endPoint;

        /// <summary>
        /// Points the logger at the collector. A repeated call with the same endpoint keeps the
        /// open socket; another endpoint replaces it.
        /// </summary>
        public static void Initialize(IPEndPoint metricsEndPoint)
        {
            if (metricsEndPoint == null)
            {
                throw new ArgumentNullException(nameof(metricsEndPoint));
            }

            lock (SyncRoot)
            {
                if (client != null && metricsEndPoint.Equals(endPoint))
                {
                    return;
                }

                client?.Dispose();
                client = new UdpClient(metricsEndPoint.AddressFamily);
                endPoint = metricsEndPoint;
            }
        }

        public static void LogData(string name, string description, string category, string units, double value)
        {
            Send(writer =>
            {
                writer.WriteString("record", "data");
                writer.WriteString("name", name);
                writer.WriteString("description", description);
                writer.WriteString("category", category);
                writer.WriteString("units", units);
                WriteValue(writer, value);
            });
        }

        public static void LogEvent(string name, string description, MetricEventType eventType, double value)
        {
            Send(writer =>
            {
                writer.WriteString("record", "event");
                writer.WriteString("name", name);
                writer.WriteString("description", description);
                writer.WriteString("eventType", eventType.ToString());
                WriteValue(writer, value);
            });
        }

        /// <summary>Closes the socket; later records are dropped until Initialize is called again.</summary>
        public static void StopLogging()
        {
            lock (SyncRoot)
            {
                client?.Dispose();
                client = null;
                endPoint = null;
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, double value)
        {
            // JSON has no literal for infinities or NaN, so those go as text.
            if (double.IsFinite(value))
            {
                writer.WriteNumber("value", value);
            }
            else
            {
                writer.WriteString("value", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static void Send(Action<Utf8JsonWriter> writeFields)
        {
            byte[] datagram;
            using (var buffer = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(buffer))
                {
                    writer.WriteStartObject();
                    writer.WriteString("timestamp", DateTimeOffset.UtcNow);
                    writeFields(writer);
                    writer.WriteEndObject();
                }

                datagram = buffer.ToArray();
            }

            lock (SyncRoot)
            {
                if (client == null)
                {
                    return;
                }

                try
                {
                    client.Send(datagram, datagram.Length, endPoint);
                }
                catch (SocketException)
                {
                    // A collector that is not listening must not stop the program; UDP gives no
                    // delivery promise, so the record is lost.
                }
            }
        }
    }
}
