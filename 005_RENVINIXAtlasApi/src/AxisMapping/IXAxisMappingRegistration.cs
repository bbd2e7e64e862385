/*
 * One registered mapping: its name, unique id and CLR type.
 */
using System;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingRegistration
  {
    string Name { get; }
    Guid UniqueId { get; }
    Type XAxisMappingType { get; }
  }
}
