using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api.Presentation.AxisMapping
{
    /// <summary>
    /// Moves through the uncommitted mappings at the level of a display, a page or a workbook, and
    /// keeps track of the registered consumers.
    /// </summary>
    public interface IXAxisMappingSelector
    {
        /// <summary>
        /// Selects the next mapping from the list of uncommitted mappings 
        /// and instructs the active display to apply the mapping.
        /// </summary>
        void CycleXAxisMappingForActiveDisplay();

        /// <summary>
        /// Selects the next mapping from the list of uncommitted mappings 
        /// and instructs the specified to apply the mapping.
        /// </summary>
        /// <param name="scopeIdentity">The identity of the IScope the mapping is being set for.</param>
        void CycleXAxisMappingForDisplay(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Selects the next mapping from the list of uncommitted mappings 
        /// and instructs all open displays on the specified page to apply the mapping.
        /// </summary>
        /// <param name="scopeIdentity">The identity of the IScope the mapping is being set for.</param>
        /// <param name="pageIdentity">The identity of the page to which the mapping is being applied.</param>
        void CycleXAxisMappingForPage(IScopeIdentity scopeIdentity, string pageIdentity);

        /// <summary>
        /// Selects the next mapping from the list of uncommitted mappings 
        /// and instructs all open displays in the specified workbook to apply the mapping.
        /// </summary>
        /// <param name="scopeIdentity">The identity of the IScope the mapping is being set for.</param>
        void CycleXAxisMappingForWorkbook(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Registers a consumer of XAxisMappings with the XAxisMappingService for the specified scope.
        /// </summary>
        /// <param name="scopeIdentity">The identity of the IScope the mapping is hosted in.</param>
        /// <param name="consumer">IXAxisMappingConsumer to be registered with the service.</param>
        void RegisterDisplay(IScopeIdentity scopeIdentity, IXAxisMappingConsumer consumer);

        /// <summary>
        /// Unregisters a consumer of XAxisMappings with the XAxisMappingService.
        /// </summary>
        /// <param name="scopeIdentity">The identity of the IScope the mapping is hosted in.</param>
        void UnregisterDisplay(IScopeIdentity scopeIdentity);
    }
}
