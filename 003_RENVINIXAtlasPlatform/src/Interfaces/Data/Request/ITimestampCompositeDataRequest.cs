using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    /// <summary>
    /// Interface for composite data requests that need to keep track of a mapped timestamp.
    /// </summary>
    internal interface ITimestampCompositeDataRequest : ICompositeDataRequest
    {
        /// <summary>
        /// A timestamp that has been mapped.
        /// </summary>
        TimestampValuesBase MappedTimestamps { get; set; }
    }
}
