/*
 * Holds a shared constant that caps the number of sets at 22.
 */
namespace RENVINIX.Atlas.Platform;

public static class ConstantValues
{
    public const int MaximumNumberOfSets = 22;
}
