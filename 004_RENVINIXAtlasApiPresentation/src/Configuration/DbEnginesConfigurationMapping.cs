using System;
using RENVINIX.Atlas.Api.Presentation.Properties;

namespace RENVINIX.Atlas.Api.Presentation.Configuration
{
    /// <summary>
    ///     Defines the name used to search for a configuration view based upon the type of DbEngine.
    ///     Implements <see cref="IDbEnginesConfigurationMapping" />
    /// </summary>
    internal class DbEnginesConfigurationMapping : IDbEnginesConfigurationMapping
    {
        /// <summary>
        /// Matches are exact string comparisons against resource identifiers. Any other engine
        /// throws ArgumentException, so a new engine type needs its own entry here. A null engine
        /// throws NullReferenceException instead.
        /// </summary>
        public string GetConfigurationViewName(Api.Recorders.IDbEngine dbEngine)
        {
            if (dbEngine.Identifier == Api.Properties.Resources.SQLiteDbEngineIdentifier)
            {
                return Resources.SqliteConfigurationView;
            }

            if (dbEngine.Identifier == Api.Properties.Resources.SQLServerDbEngineIdentifier)
            {
                return Resources.SqlServerConfigurationView;
            }

            throw new ArgumentException("Invalid dbEngine provided", nameof(dbEngine));
        }
    }
}
