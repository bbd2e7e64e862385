/*
 * Converts a SqlRace ErrorData into the Atlas API ErrorData type.
 */
using RENVINIX.Atlas.Api.Data.Errors;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Errors
{
    public interface IErrorDataConverter
    {
        ErrorData Convert(MESL.SqlRace.Domain.ErrorData sqlRaceError);
    }
}
