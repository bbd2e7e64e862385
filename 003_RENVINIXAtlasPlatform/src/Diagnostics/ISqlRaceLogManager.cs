/*
 * Sets the SQL Race logging level, either directly or from the configured setting.
 */
using RENVINIX.Atlas.Platform.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Diagnostics;

public interface ISqlRaceLogManager
{
    void SetLoggingLevel(SqlRaceLoggingLevel level);
    void SetConfiguredLoggingLevel();
}
