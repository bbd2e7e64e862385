using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingRegistrations
  {
    /// <summary>
    /// Keyed by each registration's UniqueId.
    /// </summary>
    IReadOnlyDictionary<Guid, IXAxisMappingRegistration> RegisteredXAxisMappings { get; }

    /// <summary>
    /// Gets the registration considered "time mode."  This is used as a fallback when no other
    /// mappings are selected.
    /// </summary>
    IXAxisMappingRegistration TimeModeMappingRegistration { get; }
  }
}
