using RENVINIX.Atlas.Api.Data;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Mutable marker whose property list is guarded by a lock, so AddProperty and reads of
    /// Properties can run from different threads.
    /// </summary>
    internal class Marker : IMarker
    {
        private readonly List<IMarkerProperty> properties = [];
        private readonly object propertiesLock = new();

        /// <summary>
        /// Transient markers are flagged at creation; IsTransient is init-only, so it can be set
        /// only here or in another object initializer.
        /// </summary>
        public static IMarker CreateTransientMarker(
            long? startTimestamp,
            long? endTimestamp,
            string label,
            string markerType,
            string description,
            Guid markerGuid) =>
            new Marker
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
        public ImmutableList<IMarkerProperty> Properties
        {
            get
            {
                lock (propertiesLock)
                {
                    // Returns a snapshot taken under the lock. Later AddProperty calls do not
                    // change lists already handed out.
                    return properties.ToImmutableList();
                }
            }
        }

        /// <summary>
        /// The marker's guid.
        /// </summary>
        public Guid MarkerGuid { get; set; }

        /// <summary>
        /// The previous marker's guid.
        /// </summary>
        public Guid PreviousMarkerGuid { get; set; }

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
            lock (propertiesLock)
            {
                properties.Add(property);
            }
        }
    }
}
