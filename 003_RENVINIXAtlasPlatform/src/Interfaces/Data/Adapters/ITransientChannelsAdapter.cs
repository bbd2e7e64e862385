using RENVINIX.Atlas.Api.Data.Parameters;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// API over TransientChannels
    /// </summary>
    interface ITransientChannelsAdapter
    {
        #region Methods

        /// <summary>
        /// Add a parameter to the session
        /// </summary>
        /// <param name="identifier">Identifier of parameter</param>
        /// <param name="name">Name of parameter</param>
        /// <param name="description">Description of parameter</param>
        /// <param name="groups">Unmodified list of associated groups (the ApplicationName will be prepended by the channels adapter).</param>
        /// <param name="minimum">Minimum value of the underlying parameter.</param>
        /// <param name="maximum">Maximum value of the underlying parameter.</param>
        /// <returns></returns>
        bool AddParameter(string identifier, string name, string description, string[] groups, double minimum, double maximum);

        /// <summary>
        /// Add data to a currently existing transient channel
        /// </summary>
        /// <param name="parameterIdentifier">The transient parameter identifier</param>
        /// <param name="startTime">The time of the first data row added</param>
        /// <param name="interval">The sample interval of the added data</param>
        /// <param name="values">The data being inserted</param>
        /// <returns>True if the add was successful, otherwise false</returns>
        bool AddData(string parameterIdentifier, long startTime, long interval, double[] values);

        /// <summary>
        /// Add data to a currently existing transient channel explicitly setting timestamp instead of sample rate interval.
        /// </summary>
        /// <param name="parameterIdentifier">The transient parameter identifier</param>
        /// <param name="timestamps">The timestamps for the added data rows</param>
        /// <param name="values">The data being inserted</param>
        /// <returns>True if the add was successful, otherwise false</returns>
        bool AddData(string parameterIdentifier, long[] timestamps, double[] values);

        /// <summary>
        /// Remove a currently existing transient parameter
        /// </summary>
        /// <param name="parameterIdentifier">The transient parameter identifier</param>
        /// <returns>True if the removal is successful, otherwise false</returns>
        bool RemoveParameter(string parameterIdentifier);

        /// <summary>
        /// Remove the data associated with a transient channel
        /// </summary>
        /// <param name="parameterIdentifier">The transient parameter identifier</param>
        /// <returns>True if the removal is successful, otherwise false</returns>
        bool RemoveData(string parameterIdentifier);

        #endregion
    }
}
