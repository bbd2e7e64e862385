/*
 * A marker over an interval with type, label, description, its own and previous GUIDs, a transient
 * flag, and an immutable property list extended through AddProperty.
 */
using System;
using System.Collections.Immutable;

namespace RENVINIX.Atlas.Api.Data
{
  public interface IMarker : IInterval
  {
    ImmutableList<IMarkerProperty> Properties { get; }
    Guid MarkerGuid { get; }
    Guid PreviousMarkerGuid { get; }

    string MarkerType { get; }
    string Label { get; }
    string Description { get; }
    bool IsTransient { get; }

    void AddProperty(IMarkerProperty property);
  }
}
