/*
 * Exposes a wrapped inner object through a covariant Internal property.
 */
namespace RENVINIX.Atlas.Platform.Data;

internal interface ISqlRaceWrapper<out T>
{
    T Internal { get; }
}
