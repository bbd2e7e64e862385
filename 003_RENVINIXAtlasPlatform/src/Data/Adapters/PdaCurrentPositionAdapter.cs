/*
 * Exposes a PdaCurrentPosition through the IPdaCurrentPositionAdapter interface, reading each of
 * its three values from the wrapped object on every access rather than copying them when the
 * adapter is built.
 */
using System.Diagnostics.CodeAnalysis;

using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    [ExcludeFromCodeCoverage]
    internal sealed class PdaCurrentPositionAdapter : IPdaCurrentPositionAdapter
    {
        private readonly MESL.SqlRace.Domain.PdaCurrentPosition pdaCurrentPosition;

        /// <summary>
        /// The wrapped object is stored as given; a null argument is not rejected here, so the
        /// first property read would throw a NullReferenceException.
        /// </summary>
        public PdaCurrentPositionAdapter(MESL.SqlRace.Domain.PdaCurrentPosition pdaCurrentPosition)
        {
            this.pdaCurrentPosition = pdaCurrentPosition;
        }

        public double DoubleValue
        {
            get { return pdaCurrentPosition.DoubleValue; }
        }

        public bool HasValue
        {
            get { return pdaCurrentPosition.HasValue; }
        }

        public long LongValue
        {
            get { return pdaCurrentPosition.LongValue; }
        }
    }
}
