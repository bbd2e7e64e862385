namespace RENVINIX.Atlas.Api.Work
{
    /// <summary>
    /// Allowed lets work overlap; the Blocked modes either drop the new work or hold it until the
    /// running work is done.
    /// </summary>
    public enum ConcurrencyMode
    {
        Allowed,
        BlockedAndDiscarded,
        BlockedAndDelayed,
        // Names other versions use: Concurrent is Allowed, Requeue is BlockedAndDelayed.
        Concurrent = Allowed,
        MultipleWorksPerProcessor = 4,
        Requeue = BlockedAndDelayed
    }
}
