using System;

using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Api.Presentation.AxisMapping
{
    /// <summary>
    /// Represents a view model for an XAxisMapping Adapter.
    /// 
    /// Instance identifier is used to identify XAxisMapping Adapters.
    /// There are 2 types plugin and plot. For built-in mappings we use a constant guid, for Plot
    /// mappings we use the guid of the associated plot.
    /// </summary>
    public interface IXAxisMappingAdapterViewModel
    {
        /// <summary>
        /// Whether this mapping may be removed from the list.
        /// </summary>
        bool CanBeRemoved { get; }

        /// <summary>
        /// For built-in mappings this is a constant; for plot mappings it is the plot's ID, as the
        /// type comment says.
        /// </summary>
        Guid InstanceIdentifier { get; }
        string Name { get; }
        /// <summary>
        /// A separate ID for this adapter.
        /// </summary>
        Guid UniqueId { get; }

        /// <summary>
        /// Passed on to the view's ChangeSelectionState.
        /// </summary>
        void UpdateConfigurationViewSelectionState(bool isSelected);
    }
}
