/*
 * Registers a mapping type under a unique id and name; TMapping must implement IXAxisMapping.
 */
using System;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingRegister
  {
    void RegisterXAxisMappingType<TMapping>(Guid uniqueId, string name) where TMapping : IXAxisMapping;
  }
}
