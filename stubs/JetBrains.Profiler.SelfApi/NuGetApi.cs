// Stands in for the outside library JetBrains.Profiler.SelfApi (NuGetApi): plain stand-in.
namespace JetBrains.Profiler.SelfApi
{
    /// <summary>The package feed protocol to fetch the profiler tool with.</summary>
    public enum NuGetApi
    {
        V2 = 0,
    }
}
