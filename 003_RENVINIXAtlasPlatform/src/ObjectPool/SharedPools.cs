namespace RENVINIX.Atlas.Platform.ObjectPool
{
    /// <summary>
    /// One default pool per type, shared by the whole process.
    /// </summary>
    internal static class SharedPools
    {
        public static ObjectPool<T> Default<T>() where T : class, new()
        {
            return DefaultPool<T>.Instance;
        }

        private static class DefaultPool<T> where T : class, new()
        {
            public static readonly ObjectPool<T> Instance = new ObjectPool<T>(() => new T(), 20);
        }
    }
}
