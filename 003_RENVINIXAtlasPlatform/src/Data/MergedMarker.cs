using System;
using System.Collections.Immutable;
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Read-only view of a marker. Scalar fields are copied at construction, but Properties reads
    /// through to the wrapped marker live.
    /// </summary>
    internal class MergedMarker : IMarker
    {
        private readonly IMarker marker;

        /// <summary>
        /// With this constructor no marker is wrapped, so reading Properties returns an
        /// empty list. That includes instances made by CreateTransientMarker.
        /// </summary>
        public MergedMarker()
        {
        }

        public MergedMarker(IMarker marker)
        {
            this.marker = marker; 
            // Later changes to the source marker's fields are not reflected here, because they are
            // copied once.
            MarkerGuid = this.marker.MarkerGuid;
            MarkerType = this.marker.MarkerType;
            Label = this.marker.Label;
            Description = this.marker.Description;
            StartTimestamp = this.marker.StartTimestamp;
            EndTimestamp = this.marker.EndTimestamp;
        }

        public static IMarker CreateTransientMarker(
            long? startTimestamp,
            long? endTimestamp,
            string label,
            string markerType,
            string description,
            Guid markerGuid) =>
            new MergedMarker
            {
                StartTimestamp = startTimestamp,
                EndTimestamp = endTimestamp,
                Label = label,
                MarkerType = markerType,
                Description = description,
                MarkerGuid = markerGuid,
                IsTransient = true
            };

        /// <summary>
        /// Marker's properties.
        /// </summary>
        public ImmutableList<IMarkerProperty> Properties => marker?.Properties ?? ImmutableList<IMarkerProperty>.Empty;

        /// <summary>
        /// The marker's guid.
        /// </summary>
        public Guid MarkerGuid { get; set; }

        /// <summary>
        /// The marker's type.
        /// </summary>
        public string MarkerType { get; set; }

        /// <summary>
        /// The marker's label.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// The marker's description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The start timestamp for this interval, in UTC nanoseconds since 1/1/1601.
        /// </summary>
        public long? StartTimestamp { get; set; }

        /// <summary>
        /// The end timestamp for this interval, in UTC nanoseconds since 1/1/1601.  Any of these timestamps may be <see cref="F:System.Nullable`1.none" />, indicating an open-ended interval.  For instance, a <see cref="T:RENVINIX.Atlas.Api.Data.IInterval" /> with a null <see cref="P:RENVINIX.Atlas.Api.Data.IInterval.EndTimestamp" /> indicates an interval that starts at a certain time but has no known end-time yet.
        /// </summary>
        public long? EndTimestamp { get; set; }

        /// <summary>
        /// The previous marker's guid.
        /// </summary>
        public Guid PreviousMarkerGuid => throw new NotSupportedException(nameof(PreviousMarkerGuid));

        /// <summary>
        /// Indicates whether this is a transient marker, used to represent markers that exist temporarily and are not
        /// expected to persist.
        /// </summary>
        public bool IsTransient { get; init; }

        /// <summary>
        /// Adds a property to this marker.
        /// </summary>
        /// <param name="property">The property to add.</param>
        public void AddProperty(IMarkerProperty property)
        {
            // Merged markers reject mutation of properties; callers must add to the underlying
            // marker instead.
            throw new NotSupportedException(nameof(AddProperty));
        }
    }
}
