/*
 * Mutable holder for a zoom's data range, offset, size and originating display identifier.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Zoom
{
    public sealed class ZoomItem
    {
        public DataRange DataRange { get; set; }

        public Guid OriginatingDisplayIdentifier { get; set; }

        public double ZoomOffset { get; set; }

        public double ZoomSize { get; set; }
    }
}
