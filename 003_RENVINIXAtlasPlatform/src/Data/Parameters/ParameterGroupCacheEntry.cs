/*
 * Wraps a group identifier as a dictionary key, with a hash computed once at construction and
 * equality by ordinal identifier text. It also splits the identifier at its last colon. For
 * "Engine:App1", Application is "App1" and IdentifierWithoutApplication is "Engine". For "Engine",
 * Application is "Engine" and the prefix is empty.
 */
using System;
using System.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    [DebuggerDisplay("{Identifier}")]
    internal struct ParameterGroupCacheEntry : IParameterGroupCacheEntry
    {
        private const string ApplicationSeparator = ":";

        private readonly string application;
        private readonly int hashCode;
        private readonly string identifier;
        private readonly string identifierWithoutApplication;

        /// <summary>
        /// Throws NullReferenceException on a null identifier, since the hash is taken first.
        /// </summary>
        public ParameterGroupCacheEntry(string identifier)
        {
            // The hash is precomputed for fast lookups; equality also compares the identifier text.
            hashCode = identifier.GetHashCode();
            this.identifier = identifier;

            var indexOfApplicationSeparator = identifier.LastIndexOf(ApplicationSeparator, StringComparison.OrdinalIgnoreCase);
            if (indexOfApplicationSeparator < 0)
            {
                // No app to parse out.
                application = identifier;
                identifierWithoutApplication = string.Empty;
                return;
            }

            application = identifier.Substring(indexOfApplicationSeparator + 1);
            identifierWithoutApplication = identifier.Substring(0, indexOfApplicationSeparator);
        }

        public string Application => application;
        public string Identifier => identifier;
        public string IdentifierWithoutApplication => identifierWithoutApplication;

        public bool Equals(IParameterGroupCacheEntry other)
        {
            // The stored hash rejects most mismatches cheaply before the text compare, which is
            // case-sensitive.
            return (other != null) && (other.GetHashCode() == hashCode) && string.Equals(other.Identifier, identifier, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            // Non-entries cast to null and compare unequal.
            return Equals(obj as IParameterGroupCacheEntry);
        }

        public override int GetHashCode()
        {
            return hashCode;
        }
    }
}
