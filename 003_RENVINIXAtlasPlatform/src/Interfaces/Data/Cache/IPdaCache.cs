namespace RENVINIX.Atlas.Platform.Interfaces.Data.Cache
{
    /// <summary>
    /// Cache of parameter data access adapters, with reference counting per parameter.
    /// </summary>
    interface IPdaCache<in TKey, TPdaAdapter>
    {
        /// <summary>
        /// Returns the count after the change, so the caller can see when a parameter is no longer
        /// in use and remove it.
        /// </summary>
        int DecrementRefCounter(TKey sessionKey, string parameterIdentifier);
        int IncrementRefCounter(TKey sessionKey, string parameterIdentifier);
        /// <summary>
        /// Try methods report failure by returning false instead of throwing.
        /// </summary>
        bool TryAdd(TKey key, TPdaAdapter pda);
        bool TryGet(TKey key, string pdaIdentifier, out TPdaAdapter pda);
        bool TryRemove(TKey key);
        /// <summary>
        /// Removes one parameter's entry, where the single-argument overload removes everything
        /// stored under the key.
        /// </summary>
        bool TryRemove(TKey key, string parameterIdentifier);
    }
}
