using System;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api.Model
{
    [Serializable]
    public class RecorderMappingModel
    {
        /// <summary>
        /// A fresh identifier is generated for each mapping created without one.
        /// </summary>
        public RecorderMappingModel() :
            this(Guid.NewGuid())
        {
        }

        public RecorderMappingModel(Guid identifier)
        {
            InstanceIdentifier = identifier;
            // Guid.Empty marks a mapping that does not belong to a composite node.
            CompositeSessionIdentifier = Guid.Empty;
        }
        
        /// <summary>
        /// Get-only, so the identifier is fixed once the mapping is constructed.
        /// </summary>
        public Guid InstanceIdentifier { get; }

        /// <summary>
        /// Controls if this mapping is for a composite node or not, the Guid value will only be set for composite nodes.
        /// </summary>
        public Guid CompositeSessionIdentifier { get; set; } 
        
        public int Index { get; set; }

        public RecorderMode Mode { get; set; }

        public bool PromoteToPrimary { get; set; }

        public Guid RecorderId { get; set; }

        public AtlasColor RecorderColor { get; set; }
    }
}
