namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter over domain objects with a key. 
    /// Used by repositories which want to verify that searching a collection (based on a known key) has an existing adapter or need to add a missing adapter.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    interface IKeyedEntity<T>
    {
        /// <summary>
        /// Repositories look adapters up by this key, so it has to stay fixed for the life of the
        /// adapter.
        /// </summary>
        T Key { get; }
    }
}
