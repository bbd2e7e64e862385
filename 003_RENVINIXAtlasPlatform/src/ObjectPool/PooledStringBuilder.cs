/*
 * Wraps a StringBuilder that returns itself to the pool it came from, with one static pool shared
 * through GetInstance. Callers take an instance, write to Builder, then call ToStringAndFree or
 * Free to give it back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using RENVINIX.Atlas.Api.ObjectPool;

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    [ExcludeFromCodeCoverage]
    internal sealed class PooledStringBuilder
    {        
        private readonly ObjectPool<PooledStringBuilder> pool;
        public readonly StringBuilder Builder = new StringBuilder();

        private PooledStringBuilder(ObjectPool<PooledStringBuilder> pool)
        {
            this.pool = pool;
        }

        public int Length => Builder.Length;
        
        public static ObjectPool<PooledStringBuilder> CreatePool()
        {
            // Declared before assignment so the factory lambda captures the variable; each builder
            // created later receives the finished pool.
            ObjectPool<PooledStringBuilder> pool = null;
            pool = new ObjectPool<PooledStringBuilder>(() => new PooledStringBuilder(pool), 32);
            return pool;
        }

        public void Free()
        {
            // A builder whose capacity is above 1024, say one grown to 2048, is neither cleared
            // nor returned to the pool.
            var tb = this.Builder;
            // do not store builders that are too large.
            if (tb.Capacity <= 1024)
            {
                tb.Clear();
                this.pool.Free(this);
            }
        }

        private static readonly ObjectPool<PooledStringBuilder> PoolInstance = CreatePool();

        public static PooledStringBuilder GetInstance()
        {
            return PoolInstance.Allocate();
        }
        
        /// <summary>
        /// Lets the wrapper be passed where a StringBuilder is expected; the builder still belongs
        /// to the wrapper.
        /// </summary>
        public static implicit operator StringBuilder(PooledStringBuilder obj)
        {
            return obj.Builder;
        }

        [Obsolete("Consider calling ToStringAndFree instead.")]
        public new string ToString()
        {
            return this.Builder.ToString();
        }

        public string ToStringAndFree()
        {
            // The string is read before Free, because Free clears the builder.
            var result = this.Builder.ToString();
            this.Free();
            return result;
        }

        public string ToStringAndFree(int startIndex, int length)
        {
            var result = this.Builder.ToString( startIndex, length );
            this.Free();
            return result;
        }
    }
}
