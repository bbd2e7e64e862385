using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    /// <summary>
    /// Holds the default X axis mapping instance.
    /// </summary>
    internal class XAxisMappingStore : IDefaultXAxisMappingProvider
    {
        /// <summary>
        /// Gets or sets the default X axis mapping instance.
        /// </summary>
        /// <value>
        /// The default X axis mapping instance.
        /// </value>
        public IXAxisMappingInstance DefaultXAxisMappingInstance { get; set; }
    }
}
