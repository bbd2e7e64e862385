/*
 * Holds the current array of lap mapping tables for each composite session, with a version number.
 * Each add, update or flagged removal swaps in a new MappingTableInfo under tableLock. The new
 * object takes its version from one store-wide counter. A caller that computed indexes from an
 * older snapshot can therefore detect the change by comparing versions.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping
{
    internal class LapBasedMappingTablesInfoStore : ILapBasedMappingTablesInfoStore
    {
        private readonly ConcurrentDictionary<CompositeSessionIdentifier, MappingTableInfo> mappingTables = new ConcurrentDictionary<CompositeSessionIdentifier, MappingTableInfo>();
        private readonly object tableLock = new object();
        /// <summary>
        /// Incremented under tableLock on every write, so an entry that is removed and added again
        /// gets a different version from the one it had before.
        /// </summary>
        private int lastVersion;

        public bool TryAdd(CompositeSessionIdentifier identifier, IMappingTable[] tables)
        {
            // New entries and every change take a version from a store-wide counter, so that
            // callers holding an older snapshot can tell it went stale, even after a re-add.
            lock (tableLock)
            {
                MappingTableInfo newMappingTableInfo = new MappingTableInfo(tables, ++lastVersion);
                return mappingTables.TryAdd(identifier, newMappingTableInfo);
            }
        }

        /// <summary>
        /// Like every other access, reads take tableLock, so no read falls between the version
        /// check and the replacement in TryRemoveFlaggedMappingTables.
        /// </summary>
        public bool TryGetValue(CompositeSessionIdentifier identifier, out MappingTableInfo info)
        {
            lock (tableLock)
            {
                return mappingTables.TryGetValue(identifier, out info);
            }
        }

        public bool TryRemove(CompositeSessionIdentifier identifier, out MappingTableInfo info)
        {
            lock (tableLock)
            {
                return mappingTables.TryRemove(identifier, out info);
            }
        }

        public bool TryUpdate(CompositeSessionIdentifier identifier, IMappingTable[] newValue)
        {
            lock (tableLock)
            {
                if (!mappingTables.TryGetValue(identifier, out MappingTableInfo currentMappingTableInfo))
                {
                    return false;
                }
                // The entry is replaced with a new object, so callers already holding the old
                // MappingTableInfo keep their old tables and old version.
                mappingTables[identifier] = new MappingTableInfo(newValue, ++lastVersion);
            }

            return true;
        }
        /// <summary>
        /// A null snapshot or a null index list gives false; an empty list gives true and leaves
        /// the entry and its version unchanged.
        /// </summary>
        public bool TryRemoveFlaggedMappingTables(CompositeSessionIdentifier compositeSessionInstanceIdentifier, MappingTableInfo mappingTableInfo, IList<int> indexesToRemove)
        {
            // Early exit.
            if (mappingTableInfo == null)
            {
                return false;
            }

            if (indexesToRemove == null)
            {
                return false;
            }

            if (indexesToRemove.Count == 0)
            {
                return true;
            }

            lock (tableLock)
            {
                // Takes tableLock again from the same thread; C# locks are re-entrant, so this
                // nested acquire succeeds.
                if (!TryGetValue(compositeSessionInstanceIdentifier, out MappingTableInfo currentMappingTableInfo))
                {
                    return false;
                }

                // A different version means another write replaced the tables after the caller
                // read them, so its indexes may point at other tables; nothing is removed.
                if (currentMappingTableInfo.Version != mappingTableInfo.Version)
                {
                    return false;
                }
                // Equal versions mean the stored array is the caller's array, so its indexes
                // apply; the result is stored as a new entry with a fresh version.
                IMappingTable[] newTables = currentMappingTableInfo.Tables.RemoveAtIndexes(indexesToRemove);
                int newVersion = ++lastVersion;

                mappingTables[compositeSessionInstanceIdentifier] = new MappingTableInfo(newTables, newVersion);
            }
            return true;
        }
    }
}
