/*
 * Reads a fixed mapping between timestamps and double values in both directions through two
 * indexers, plus its first and last values, its total change and its absolute figures.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface IImmutableMappingTable
{
    double this[long timestamp] { get; }
    long this[double value] { get; }
    double FirstAbsoluteValue { get; }
    double FirstValue { get; }
    long FirstTimestamp { get; }
    double LastAbsoluteValue { get; }
    double LastRawValue { get; }
    double LastValue { get; }
    long LastTimestamp { get; }
    double TotalChange { get; }
    double FirstSampleValue { get; }
    double AbsoluteTotalChange { get; }
}
