/*
 * Pairs session keys with connection strings by position into a dictionary, so the key at index i
 * maps to the string at index i. Both lists must be the same length, or an ArgumentException is
 * thrown before anything is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal static class SessionManagerAdapterExtensions
    {
        internal static IReadOnlyDictionary<SessionKey, string> GetAssociateKeys(
            this IReadOnlyList<SessionKey> associates, IReadOnlyList<string> associatesConnectionStrings)
        {
            if (associates.Count != associatesConnectionStrings.Count)
            {
                throw new ArgumentException("Incorrect Session Keys count");
            }

            var associateKeys = new Dictionary<SessionKey, string>();
            for (var i = 0; i < associates.Count(); i++)
            {
                // Dictionary.Add throws ArgumentException if the same key appears twice in the
                // list.
                associateKeys.Add(associates[i], associatesConnectionStrings[i]);
            }

            return associateKeys;
        }
    }
}
