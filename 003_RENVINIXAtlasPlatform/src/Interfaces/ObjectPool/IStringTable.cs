namespace RENVINIX.Atlas.Platform.Interfaces.ObjectPool
{
    /// <summary>
    /// A table of shared string instances made by IStringTableFactory.
    /// </summary>
    internal interface IStringTable
    {
    }
}
