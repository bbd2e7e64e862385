/*
 * Returns shared transforms that leave values unchanged and differ only in the input type they
 * report. One instance is cached per input type behind a reader-writer lock, so concurrent callers
 * get the same instance.
 */
using System.Collections.Generic;
using System.Threading;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform
{
    internal class PassThroughDataValueTransform : IDataValueTransform
    {
        internal PassThroughDataValueTransform(TransformInputType transformType)
        {
            TransformInputType = transformType;
        }

        public TransformInputType TransformInputType { get; }

        public object ApplyTo(object value)
        {
            return value;
        }
    }

    internal static class PassThroughDataValueTransformProvider
    {
        private static readonly Dictionary<TransformInputType, IDataValueTransform> TransformCache = new Dictionary<TransformInputType, IDataValueTransform>();
        private static readonly ReaderWriterLock TransformCacheLock = new ReaderWriterLock(); 

        public static IDataValueTransform GetInstanceFor(TransformInputType transformType)
        {
            try
            {
                // An infinite timeout means the call waits until any writer releases the lock.
                TransformCacheLock.AcquireReaderLock(Timeout.Infinite);

                if (TransformCache.TryGetValue(transformType, out var currentTransform))
                {
                    return currentTransform;
                }

                // Upgrading also uses an infinite timeout, so it waits for other readers to
                // release the lock.
                TransformCacheLock.UpgradeToWriterLock(Timeout.Infinite);

                // Upgrading from a reader lock can let another thread take the writer lock first.
                // The cache is therefore checked again before adding, because Add would throw on a
                // duplicate key.
                if (TransformCache.TryGetValue(transformType, out currentTransform))
                {
                    return currentTransform;
                }

                var transform = new PassThroughDataValueTransform(transformType);
                TransformCache.Add(transformType, transform);

                return transform;
            }
            finally
            {
                // ReleaseLock frees whichever lock the thread holds, reader or upgraded writer, so
                // every return path and any exception leave the lock free.
                TransformCacheLock.ReleaseLock();
            }
        }
    }
}
