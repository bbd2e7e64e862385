/*
 * Maps a SQL Race error record into the API's ErrorData. Name, description, group and
 * first-occurrence time are copied as they are, and the per-timestamp status series becomes an
 * immutable dictionary of converted statuses.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Platform.Interfaces.Data.Errors;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Errors
{
    internal sealed class ErrorDataConverter : IErrorDataConverter
    {
        public ErrorData Convert(MESL.SqlRace.Domain.ErrorData sqlRaceError)
        {
            if (sqlRaceError == null)
            {
                throw new ArgumentNullException(nameof(sqlRaceError));
            }

            // A null TimestampAndStatusSeries leaves this empty instead of failing, so the
            // returned ErrorData never gets a null status dictionary.
            IImmutableDictionary<long, ErrorStatus> errorStatusByTime = ImmutableDictionary<long, ErrorStatus>.Empty;

            if (sqlRaceError.TimestampAndStatusSeries != null)
            {
                // ToImmutableDictionary throws if the series yields the same timestamp twice.
                errorStatusByTime = sqlRaceError.TimestampAndStatusSeries.Select(kvp =>
                                                    new { TimeStamp = kvp.Key, Status = ConvertStatus(kvp.Value) })
                                                .ToImmutableDictionary(v => v.TimeStamp, v => v.Status);
            }
            
            return new ErrorData(
                sqlRaceError.Name,
                sqlRaceError.Description,
                sqlRaceError.GroupName,
                sqlRaceError.FirstOccurrenceTimestamp,
                errorStatusByTime);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static ErrorStatus ConvertStatus(ErrorStatusType sqlRaceStatus)
        {
            // Any status other than Current or Logged, including an undefined enum value, maps to
            // Cleared.
            return sqlRaceStatus switch
            {
                ErrorStatusType.Current => ErrorStatus.Current,
                ErrorStatusType.Logged => ErrorStatus.Logged,
                _ => ErrorStatus.Cleared,
            };
        }
    }
}
