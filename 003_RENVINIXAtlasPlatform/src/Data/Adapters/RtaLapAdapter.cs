/*
 * Presents an RTA session marker as a lap. The constructor copies the marker's id, label and start
 * time into fixed values and sets constant defaults, while EndTime stays linked to the marker
 * itself.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;
using SELNEVO.RTA.Model;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal sealed class RtaLapAdapter : ILapAdapter
    {
        private readonly SessionMarker rtaLap;
        private const byte DefaultTriggerSource = 0;
        /// <summary>
        /// Assigned to IsSignificantLap, so these laps are never marked significant.
        /// </summary>
        private const bool CountForFastestLap = false;

        public RtaLapAdapter(SessionMarker rtaLap, SessionKey key)
        {
            this.rtaLap = rtaLap;
            // A marker Id that is not an integer, such as "A1", falls back to lap id 0 instead of
            // throwing.
            if (!int.TryParse(rtaLap.Id, out int lapId))
            {
                lapId = 0;
            }

            // The cast keeps only the low 16 bits, so id 70000 becomes lap number 4464 while LapId
            // keeps 70000.
            short lapNumber = (short)lapId;
            LapId = lapId;
            Name = rtaLap.Label;
            Number = lapNumber;
            StartTime = rtaLap.StartTime.Value;
            TriggerSource = DefaultTriggerSource;
            SessionKey = key;
            IsSignificantLap = CountForFastestLap;
        }

        /// <summary>
        /// Setting EndTime changes the wrapped marker, whereas StartTime is a copy taken in the
        /// constructor.
        /// </summary>
        public long? EndTime
        {
            get { return rtaLap.EndTime; }
            set { rtaLap.EndTime = value; }
        }

        public string Identifier { get; }

        public bool IsFastestLap { get; set; }

        public bool IsSignificantLap { get; }

        public int LapId { get; private set; }

        public long LapTime { get; }

        public string Name { get; }

        public short Number { get; }

        public SessionKey SessionKey { get; }

        public long StartTime { get; set; }

        public byte TriggerSource { get; }
    }
}
