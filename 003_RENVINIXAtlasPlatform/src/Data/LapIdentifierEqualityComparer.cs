/*
 * Treats two laps as equal when their Identifier strings match by ordinal comparison ignoring
 * case, such as "L1" and "l1". GetHashCode uses the matching case-insensitive comparer so that
 * equal laps hash alike, and it throws for a null lap.
 */
using RENVINIX.Atlas.Api.Data;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data
{
    public sealed class LapIdentifierEqualityComparer : IEqualityComparer<ILap>
    {
        /// <inheritdoc />
        public bool Equals(ILap x, ILap y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return string.Compare(x.Identifier, y.Identifier, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <inheritdoc />
        public int GetHashCode(ILap x)
        {
            if (x == null)
            {
                throw new ArgumentNullException(nameof(x));
            }

            return StringComparer.OrdinalIgnoreCase.GetHashCode(x.Identifier);
        }
    }
}
