/*
 * Describes one named, typed property value on a target object, with read-only, visibility,
 * make-global and level flags.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Displays;

public interface IAtlasPropertyModel
{
    bool CanMakeGlobal { get; }
    bool IsValueReadOnly { get; }
    bool IsVisible { get; }
    string Name { get; }
    PropertyLevel PropertyLevel { get; }
    object Target { get; }
    object Value { get; set; }
    Type ValueType { get; }
}
