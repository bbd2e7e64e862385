using RENVINIX.Atlas.Api.Core;
using System;

namespace RENVINIX.Atlas.Api.Model
{
    /// <summary>
    ///     Recorder Mapping information.
    /// </summary>
    /// <seealso cref="IRecorderMappingInfo" />
    public class RecorderMappingInfo : IRecorderMappingInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecorderMappingInfo" /> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="instanceIdentifier">The instance identifier.</param>
        /// <param name="loadSource">The load source.</param>
        /// <param name="recorderColor">The recorder color.</param>
        public RecorderMappingInfo(RecorderMode mode, Guid instanceIdentifier, SessionLoadSource loadSource, AtlasColor recorderColor)
        {
            // Mode, instance identifier and recorder colour are fixed at construction. Only
            // LoadedFrom can change afterwards.
            Mode = mode;
            InstanceIdentifier = instanceIdentifier;
            LoadedFrom = loadSource;
            RecorderColor = recorderColor;
        }

        #region Implementation of IRecorderMappingInfo

        /// <inheritdoc />
        public Guid InstanceIdentifier { get; }

        /// <inheritdoc />
        public SessionLoadSource LoadedFrom { get; set; }

        /// <inheritdoc />
        public RecorderMode Mode { get; }

        /// <inheritdoc />
        public AtlasColor RecorderColor { get; }

        #endregion Implementation of IRecorderMappingInfo
    }
}
